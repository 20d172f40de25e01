/*
 * A borderless form hidden from the taskbar fills one screen with a WebView2 control and can be
 * reparented into the desktop layer. Attach reads Native's desktop state, so Native.DesktopParent
 * must run first.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;

class WallpaperWindow : Form {
  public string Device, SourceFile;
  public double Position;
  public int Frames;
  public bool Playing, PreviewCaptured;
  public IntPtr ParentWindow;
  public Microsoft.Web.WebView2.WinForms.WebView2 View = new Microsoft.Web.WebView2.WinForms.WebView2();

  public WallpaperWindow(Screen screen) {
    Device = screen.DeviceName;
    FormBorderStyle = FormBorderStyle.None;
    ShowInTaskbar = false;
    StartPosition = FormStartPosition.Manual;
    Bounds = screen.Bounds;
    BackColor = Color.Black;
    Text = "OBRIRIO Wallpaper";
    View.Dock = DockStyle.Fill;
    Controls.Add(View);
  }

  protected override bool ShowWithoutActivation { get { return true; } }

  public void Attach(Screen screen, IntPtr parent) {
    ParentWindow = parent;
    // Sets bit 30 and clears bit 31 of the style. The same change is applied again after
    // SetParent.
    Native.SetWindowLong(Handle, -16, (Native.GetWindowLong(Handle, -16) | 0x40000000) & 0x7FFFFFFF);
    if(Native.RaisedDesktop) { Native.SetWindowLong(Handle, -20, Native.GetWindowLong(Handle, -20) | 0x00080000 | 0x08000000 | 0x00000080); Native.SetLayeredWindowAttributes(Handle, 0, 255, 0x00000002); }
    Native.SetParent(Handle, parent);
    // A parent mismatch means reparenting failed, so the form is hidden and an IOException is
    // thrown.
    if(Native.GetParent(Handle) != parent) { Hide(); throw new IOException("Could not attach wallpaper behind desktop icons"); }
    Native.SetWindowLong(Handle, -16, (Native.GetWindowLong(Handle, -16) | 0x40000000) & 0x7FFFFFFF);
    // Positions are relative to the virtual-screen origin. With that origin at x = -1920, a
    // monitor at x = 0 is placed at x = 1920.
    Rectangle virtualScreen = SystemInformation.VirtualScreen;
    IntPtr insertAfter = Native.RaisedDesktop ? Native.IconLayer : new IntPtr(1);
    Native.SetWindowPos(Handle, insertAfter, screen.Bounds.X - virtualScreen.X, screen.Bounds.Y - virtualScreen.Y, screen.Bounds.Width, screen.Bounds.Height, 0x0010 | 0x0020);
    // On a raised desktop, WorkerLayer is then placed directly behind this window in z-order.
    if(Native.RaisedDesktop) Native.SetWindowPos(Native.WorkerLayer, Handle, 0, 0, 0, 0, 0x0002 | 0x0010 | 0x0001);
  }
}
