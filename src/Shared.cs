/*
 * Gathers process-wide helpers: reading embedded resources for the icon, UI strings and an
 * optional release file, string lookup with English fallback, shell opening, temp-then-swap file
 * writes and resource extraction. Native wraps user32 and dwmapi calls and finds the desktop
 * window a wallpaper can be parented to. LoadLanguage must run before T, because Strings stays
 * null until then. DesktopParent fills IconLayer, WorkerLayer and RaisedDesktop, which
 * WallpaperWindow.Attach reads afterwards.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;

static class Shared {
  public const string Version = "2.2.5";
  public static readonly string Root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "PelreZo");
  public static readonly JavaScriptSerializer Json = new JavaScriptSerializer();
  /// <summary>
  /// Kept unless LoadLanguage finds an embedded release.json, which must then contain a siteUrl
  /// key.
  /// </summary>
  public static string SiteUrl = "http://localhost:3000";
  /// <summary>
  /// Starts as the UI culture's two-letter code, e.g. "pt". LoadLanguage resets it to "en" when
  /// Strings has no "pt" table. A Settings built before that copies the unchecked code.
  /// </summary>
  public static string Language = CultureInfo.CurrentUICulture.TwoLetterISOLanguageName;
  public static Dictionary<string, Dictionary<string, string>> Strings;

  /// <summary>
  /// Each read builds a new Icon from the embedded obririo.ico stream and disposes the stream
  /// afterwards.
  /// </summary>
  public static Icon AppIcon {
    get {
      using(Stream stream = typeof(Shared).Assembly.GetManifestResourceStream("obririo.ico")) return new Icon(stream);
    }
  }

  /// <summary>
  /// Sets HTTP defaults before loading text: TLS 1.2 and 1.3 are added to the allowed protocols,
  /// and up to 16 concurrent connections are allowed per endpoint.
  /// </summary>
  public static void LoadLanguage() {
    // If the runtime rejects the combined flags, fall back to TLS 1.2 alone.
    try { ServicePointManager.SecurityProtocol |= SecurityProtocolType.Tls12 | SecurityProtocolType.Tls13; }
    catch { ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12; }
    ServicePointManager.DefaultConnectionLimit = 16;
    using(Stream stream = typeof(Shared).Assembly.GetManifestResourceStream("languages.json"))
    using(StreamReader reader = new StreamReader(stream)) Strings = Json.Deserialize<Dictionary<string, Dictionary<string, string>>>(reader.ReadToEnd());
    if(!Strings.ContainsKey(Language)) Language = "en";
    using(Stream stream = typeof(Shared).Assembly.GetManifestResourceStream("release.json")) {
      if(stream != null)
      using(StreamReader reader = new StreamReader(stream)) SiteUrl = Json.Deserialize<Dictionary<string, string>>(reader.ReadToEnd())["siteUrl"];
    }
  }

  /// <summary>
  /// Tries the current language table first, then the English one. A key missing from both makes
  /// the English indexer throw KeyNotFoundException.
  /// </summary>
  public static string T(string key) { return Strings[Language].ContainsKey(key) ? Strings[Language][key] : Strings["en"][key]; }

  public static void Open(string path) { Process.Start(new ProcessStartInfo(path) { UseShellExecute = true }); }

  /// <summary>
  /// The full text goes into a sibling .tmp file first, so an interrupted write leaves the existing
  /// file as it was. A leftover .tmp is overwritten.
  /// </summary>
  public static void AtomicWrite(string file, string content) {
    File.WriteAllText(file + ".tmp", content, System.Text.Encoding.UTF8);
    // Replace swaps the temp file over the target without keeping a backup. Move handles the first
    // write, because Replace needs an existing target.
    if(File.Exists(file)) File.Replace(file + ".tmp", file, null);
    else File.Move(file + ".tmp", file);
  }

  public static void Extract(string name, string path) {
    using(Stream input = typeof(Shared).Assembly.GetManifestResourceStream(name)) using(FileStream output = File.Create(path)) input.CopyTo(output);
  }
}

static class Native {
  public delegate bool EnumProc(IntPtr window, IntPtr parameter);

  [StructLayout(LayoutKind.Sequential)]
  public struct Rect {
    public int Left;
    public int Top;
    public int Right;
    public int Bottom;
  }

  [DllImport("dwmapi.dll")]
  public static extern int DwmSetWindowAttribute(IntPtr window, int attribute, ref int value, int size);
  [DllImport("user32.dll")]
  public static extern IntPtr FindWindow(string cls, string title);
  [DllImport("user32.dll")]
  public static extern IntPtr FindWindowEx(IntPtr parent, IntPtr after, string cls, string title);
  [DllImport("user32.dll")]
  public static extern bool EnumWindows(EnumProc callback, IntPtr parameter);
  [DllImport("user32.dll")]
  public static extern IntPtr SetParent(IntPtr window, IntPtr parent);
  [DllImport("user32.dll")]
  public static extern IntPtr GetWindow(IntPtr window, uint command);
  [DllImport("user32.dll")]
  public static extern bool SetLayeredWindowAttributes(IntPtr window, uint color, byte alpha, uint flags);
  [DllImport("user32.dll")]
  public static extern IntPtr GetParent(IntPtr window);
  [DllImport("user32.dll")]
  public static extern bool IsWindow(IntPtr window);
  [DllImport("user32.dll")]
  public static extern bool SetWindowPos(IntPtr window, IntPtr after, int x, int y, int width, int height, uint flags);
  [DllImport("user32.dll")]
  public static extern IntPtr SendMessageTimeout(IntPtr window, uint msg, IntPtr wp, IntPtr lp, uint flags, uint timeout, out IntPtr result);
  [DllImport("user32.dll")]
  public static extern IntPtr GetForegroundWindow();
  [DllImport("user32.dll")]
  public static extern bool GetWindowRect(IntPtr window, out Rect rect);
  [DllImport("user32.dll")]
  public static extern int GetWindowLong(IntPtr window, int index);
  [DllImport("user32.dll")]
  public static extern int SetWindowLong(IntPtr window, int index, int value);
  [DllImport("user32.dll")]
  public static extern bool SetProcessDpiAwarenessContext(IntPtr context);
  [DllImport("user32.dll")]
  public static extern bool SetProcessDPIAware();
  /// <summary>
  /// Set by DesktopParent: the icon-holding window, the layer behind it, and whether both were
  /// found directly under Progman.
  /// </summary>
  public static IntPtr IconLayer;
  public static IntPtr WorkerLayer;
  public static bool RaisedDesktop;

  /// <summary>
  /// Sends message 0x052C with 0xD and 1 to Progman, waiting at most one second, then looks for
  /// SHELLDLL_DefView and WorkerW children. If both exist, it returns Progman. Otherwise it scans
  /// top-level windows for the one holding SHELLDLL_DefView and takes the next top-level WorkerW
  /// after it. It makes up to three attempts, each failure followed by a plain 0x052C send and a
  /// 100 ms pause. The fallbacks are the first top-level WorkerW, then Progman.
  /// </summary>
  public static IntPtr DesktopParent() {
    IntPtr progman = FindWindow("Progman", null), result;
    SendMessageTimeout(progman, 0x052C, new IntPtr(0xD), new IntPtr(1), 0, 1000, out result);
    IconLayer = FindWindowEx(progman, IntPtr.Zero, "SHELLDLL_DefView", null);
    WorkerLayer = FindWindowEx(progman, IntPtr.Zero, "WorkerW", null);
    RaisedDesktop = IconLayer != IntPtr.Zero && WorkerLayer != IntPtr.Zero;
    if(RaisedDesktop) return progman;
    IntPtr worker = IntPtr.Zero;
    // Always returns true, so every window is visited. If several hold SHELLDLL_DefView, the last
    // one seen wins.
    EnumProc find = delegate(IntPtr window, IntPtr param) {
      IntPtr icons = FindWindowEx(window, IntPtr.Zero, "SHELLDLL_DefView", null);
      if(icons != IntPtr.Zero) { IconLayer = icons; worker = FindWindowEx(IntPtr.Zero, window, "WorkerW", null); }
      return true;
    };
    for(int attempt = 0; attempt < 3 && worker == IntPtr.Zero; attempt++) {
      EnumWindows(find, IntPtr.Zero);
      if(worker == IntPtr.Zero) { SendMessageTimeout(progman, 0x052C, IntPtr.Zero, IntPtr.Zero, 0, 1000, out result); Thread.Sleep(100); }
    }
    if(worker == IntPtr.Zero) worker = FindWindowEx(IntPtr.Zero, IntPtr.Zero, "WorkerW", null);
    if(worker == IntPtr.Zero) worker = progman;
    WorkerLayer = worker;
    return worker;
  }
}
