/*
 * These tests run Program.Main against a settings file they write themselves. A timer inside the
 * blocked message loop collects the WallpaperWindows that were opened and then ends the loop. Each
 * test checks which screens got a window and where that window navigated.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class ProgramTests {
  static readonly string file = Path.Combine(Path.GetTempPath(), "wallpaper.html");

  /// <summary>
  /// Runs Main with the given settings (null: no settings file) and returns the windows it showed
  /// once its message loop ran.
  /// </summary>
  static List<WallpaperWindow> Start(Settings settings) {
    // The current settings file is saved so that the finally block can restore it, or delete it if
    // there was none before.
    string settingsFile = Path.Combine(Shared.Root, "settings.json"), kept = File.Exists(settingsFile) ? File.ReadAllText(settingsFile) : null;
    Directory.CreateDirectory(Shared.Root);
    if(settings == null) File.Delete(settingsFile);
    else File.WriteAllText(settingsFile, Shared.Json.Serialize(settings));
    List<WallpaperWindow> windows = new List<WallpaperWindow>();
    Timer timer = new Timer { Interval = 500 };
    // Disposing the timer on its first tick makes it fire only once. Exit then lets Main return
    // after the 500 ms wait.
    timer.Tick += delegate {
      timer.Dispose();
      windows.AddRange(Application.OpenForms.OfType<WallpaperWindow>());
      Application.Exit();
    };
    timer.Start();
    try { Program.Main(); }
    finally { if(kept == null) File.Delete(settingsFile); else File.WriteAllText(settingsFile, kept); }
    return windows;
  }

  [Fact]
  public void AllPutsTheFileOnEveryScreen() {
    List<WallpaperWindow> windows = Start(new Settings { File = file });
    // Every screen, and only those screens, must get a window showing the shared file.
    Assert.Equal(Screen.AllScreens.Select(screen => screen.DeviceName), windows.Select(window => window.Device).OrderBy(name => name));
    Assert.All(windows, window => Assert.Equal(file, window.SourceFile));
    Assert.All(windows, window => Assert.Equal(new Uri(file), window.View.Source));
  }

  [Fact]
  public void PerMonitorShowsOnlyTheScreensNamed() {
    // This needs at least two screens, because AllScreens[1] throws on a single-monitor machine.
    string device = Screen.AllScreens[1].DeviceName;
    WallpaperWindow window = Assert.Single(Start(new Settings { Monitor = "each", Files = { { device, file } } }));
    Assert.Equal(device, window.Device);
    Assert.Equal(new Uri(file), window.View.Source);
  }

  [Fact]
  public void EmptyFileNavigatesNowhere() {
    // With no settings file, the defaults have to put a window on every screen, and none of those
    // windows may navigate anywhere.
    List<WallpaperWindow> windows = Start(null);
    Assert.Equal(Screen.AllScreens.Length, windows.Count);
    Assert.All(windows, window => Assert.Null(window.View.Source));
  }
}
