/*
 * Reads settings.json under Shared.Root, or uses default Settings when it is missing, and loads
 * the language before any window is built. It then opens a WallpaperWindow on each screen in use,
 * attaches it under the desktop parent, and hands control to the message loop.
 */
using System;
using System.IO;
using System.Windows.Forms;

static class Program {
  [STAThread]
  public static void Main() {
    string settingsFile = Path.Combine(Shared.Root, "settings.json");
    Settings settings = File.Exists(settingsFile) ? Shared.Json.Deserialize<Settings>(File.ReadAllText(settingsFile)) : new Settings();
    Shared.Language = settings.Language;
    Shared.LoadLanguage();
    // -4 is DPI_AWARENESS_CONTEXT_PER_MONITOR_AWARE_V2; systems without the call get the older one.
    try { Native.SetProcessDpiAwarenessContext(new IntPtr(-4)); }
    catch(EntryPointNotFoundException) { Native.SetProcessDPIAware(); }
    IntPtr parent = Native.DesktopParent();
    foreach(Screen screen in Screen.AllScreens) {
      string file;
      if(settings.Monitor == "all") file = settings.File;
      else if(!settings.Files.TryGetValue(screen.DeviceName, out file)) continue;
      WallpaperWindow window = new WallpaperWindow(screen) { SourceFile = file };
      window.Show();
      window.Attach(screen, parent);
      // An empty path leaves Source null, because new Uri("") would throw.
      if(file != "") window.View.Source = new Uri(file);
    }
    // Run is given no main form, so the loop keeps going until Application.Exit is called.
    Application.Run();
  }
}
