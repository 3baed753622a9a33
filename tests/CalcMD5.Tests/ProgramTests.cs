/*
 * Runs the program's entry point in a temporary folder, then checks the JSON manifest it writes
 * there: one entry per readable file, with name, folder relative to the run folder, and MD5.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Xunit;

namespace CalcMD5
{
  public class ProgramTests
  {
    [Fact]
    public void MainWritesManifestOfReadableFilesInRunFolder()
    {
      string dir = Directory.CreateTempSubdirectory().FullName;
      Directory.CreateDirectory(Path.Combine(dir, "sub"));
      File.WriteAllText(Path.Combine(dir, "a.txt"), "abc");
      File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "");
      // A stale manifest; the assertions expect it replaced and not listed.
      File.WriteAllText(Path.Combine(dir, "webfileconfigure.txt"), "stale");
      // A link to a missing target, which must not be listed.
      File.CreateSymbolicLink(Path.Combine(dir, "broken"), Path.Combine(dir, "missing"));
      string old = Environment.CurrentDirectory;
      try
      {
        // The program scans the current directory, which finally restores even if Main throws.
        Environment.CurrentDirectory = dir;
        typeof(MyFile).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] });
      }
      finally
      {
        Environment.CurrentDirectory = old;
      }
      List<MyFile> files = JsonConvert.DeserializeObject<List<MyFile>>(File.ReadAllText(Path.Combine(dir, "webfileconfigure.txt")));
      // Assert.Collection also fixes count and order: the root file first with an empty path, then
      // the subfolder file.
      Assert.Collection(files,
        f => Assert.Equal(("a.txt", "", "900150983cd24fb0d6963f7d28e17f72"), (f.Name, f.Path, f.MD5)),
        f => Assert.Equal(("b.txt", "sub", "d41d8cd98f00b204e9800998ecf8427e"), (f.Name, f.Path, f.MD5)));
      Directory.Delete(dir, true);
    }
  }
}
