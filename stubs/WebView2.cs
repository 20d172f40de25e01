// Stand-in for the WebView2 control of the package Microsoft.Web.WebView2, built where Windows' WebView2
// runtime is missing: it renders nothing and paints its Source address in white on black.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.WinForms {
  public class WebView2 : Control {
    Uri source;

    public WebView2() { BackColor = Color.Black; }

    public Uri Source { get { return source; } set { source = value; Invalidate(); } }

    protected override void OnPaint(PaintEventArgs e) {
      if(source != null) e.Graphics.DrawString(source.ToString(), Font, Brushes.White, 10, 10);
    }
  }
}
