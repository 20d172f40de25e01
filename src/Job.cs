/*
 * Holds one job's status: a fresh 32-hex-digit id, state starting at "idle", error fields, title
 * and integer progress.
 */
using System;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Web;
using System.Web.Script.Serialization;
using System.Windows.Forms;

class Job {
  public string id = Guid.NewGuid().ToString("N"), state = "idle", error = "", errorCode = "", title = "";
  public int progress;
}
