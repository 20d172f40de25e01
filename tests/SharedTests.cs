/*
 * These tests cover Shared's helpers: language fallback and string lookup, replacing a file
 * through a temporary file, extracting an embedded resource, the app icon, and opening a file with
 * its system handler.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Xunit;

public class SharedTests {
  [Fact]
  public void LanguageFallsBackToEnglish() {
    Shared.Language = "xx";
    Shared.LoadLanguage();
    // An unknown language falls back to "en", and the site address then resolves to the local
    // default.
    Assert.Equal("en", Shared.Language);
    Assert.Equal("http://localhost:3000", Shared.SiteUrl);
    Shared.Strings["en"]["Hello"] = "Hello";
    Shared.Strings["de"] = new Dictionary<string, string> { { "Bye", "Tschuess" } };
    Shared.Language = "de";
    // T looks in the current language first and then in English. A key that exists in neither
    // throws KeyNotFoundException.
    Assert.Equal("Tschuess", Shared.T("Bye"));
    Assert.Equal("Hello", Shared.T("Hello"));
    Assert.Throws<KeyNotFoundException>(() => Shared.T("Missing"));
  }

  [Fact]
  public void AtomicWriteCreatesAndReplaces() {
    string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    Shared.AtomicWrite(file, "first");
    Shared.AtomicWrite(file, "second");
    Assert.Equal("second", File.ReadAllText(file));
    // The second write replaces the first and leaves no ".tmp" file behind.
    Assert.False(File.Exists(file + ".tmp"));
    File.Delete(file);
  }

  [Fact]
  public void ExtractOverwritesAndIconLoads() {
    string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    File.WriteAllText(file, new string('x', 1000));
    Shared.Extract("languages.json", file);
    Assert.StartsWith("{", File.ReadAllText(file));
    // The 1000-character filler must be truncated rather than partly overwritten, so the result is
    // shorter and starts with the JSON brace.
    Assert.True(new FileInfo(file).Length < 1000);
    File.Delete(file);
    Assert.Equal(16, Shared.AppIcon.Width);
  }

  [Fact]
  public void OpenRunsTheHandler() {
    string script = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), mark = script + ".mark";
    File.WriteAllText(script, "#!/bin/sh\ntouch " + mark + "\n");
    Process.Start("chmod", "+x " + script).WaitForExit();
    Shared.Open(script);
    // Open does not wait for the handler to finish, so the test polls for the mark file for up to
    // 50 × 100 ms, which is 5 seconds.
    for(int wait = 0; wait < 50 && !File.Exists(mark); wait++) System.Threading.Thread.Sleep(100);
    Assert.True(File.Exists(mark));
    File.Delete(script);
    File.Delete(mark);
  }
}
