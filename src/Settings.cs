/*
 * Holds user settings with defaults: Language copied from Shared.Language at construction, Monitor
 * "all", muted, AutoPause on, CacheMB 2048, and empty Files and Titles maps.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Security.AccessControl;
using System.Threading;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;

class Settings {
  public string Language = Shared.Language, Monitor = "all", File = "", Title = "OBRIRIO";
  public Dictionary<string, string> Files = new Dictionary<string, string>(), Titles = new Dictionary<string, string>();
  public bool Muted = true, AutoPause = true;
  public int CacheMB = 2048;
}
