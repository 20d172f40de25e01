/*
 * These tests check that Attach places a WallpaperWindow under the desktop parent, for the layout
 * chosen through OBRIRIO_SHELL, in both the plain and the raised case. They also check that
 * attaching to a handle that is not a window hides the window and fails.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

public class WallpaperWindowTests {
  [Theory]
  [InlineData("", false)]
  [InlineData("raised", true)]
  public void AttachPutsTheWindowBehindTheIcons(string layout, bool raised) {
    // The environment variable selects the desktop layout that DesktopParent and RaisedDesktop
    // detect.
    Environment.SetEnvironmentVariable("OBRIRIO_SHELL", layout);
    IntPtr parent = Native.DesktopParent(), progman = Native.FindWindow("Progman", null);
    Assert.Equal(raised, Native.RaisedDesktop);
    if(raised) Assert.Equal(progman, Native.GetParent(Native.WorkerLayer));
    else Assert.Equal(IntPtr.Zero, Native.GetParent(parent));
    Assert.Equal(raised, parent == progman);
    using(WallpaperWindow window = new WallpaperWindow(Screen.PrimaryScreen)) {
      window.Show();
      window.Attach(Screen.PrimaryScreen, parent);
      Assert.Equal(parent, Native.GetParent(window.Handle));
      // Attach must leave exactly the style bit this mask expects. The extended-style bit checked
      // below is set only in the raised layout.
      Assert.Equal(0x40000000, Native.GetWindowLong(window.Handle, -16) & unchecked((int)0xC0000000));
      Assert.Equal(raised, (Native.GetWindowLong(window.Handle, -20) & 0x00080000) != 0);
      Assert.True(window.Visible);
    }
  }

  [Fact]
  public void AttachToNoWindowHidesAndThrows() {
    using(WallpaperWindow window = new WallpaperWindow(Screen.PrimaryScreen)) {
      window.Show();
      // A handle that is not a window makes Attach throw IOException, and the window ends up
      // hidden.
      Assert.Throws<IOException>(() => window.Attach(Screen.PrimaryScreen, new IntPtr(0x7FFF0000)));
      Assert.False(window.Visible);
    }
  }
}
