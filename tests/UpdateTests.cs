/*
 * Runs the built example program as a separate mono process against a per-test server that serves
 * an update package. The tests then check what StartDownload left behind: files in the copied
 * program folder, the temp folder, the AutoUpdate.log the updater writes when started, and any
 * error the server logged. An error post logs as a 32-character uppercase hex token, a tab and the
 * message.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace ZALRIZA.Windows.SellTicket.Tests
{
    // Application.StartupPath must be a program folder of the test's own: the built example is copied there and run
    public class UpdateTests
    {
        private static string RunExample(StandInServer server)
        {
            // A base path such as …/tests/bin/Debug/ becomes …/example/bin/Debug/, so both
            // projects need the same output layout.
            string built = AppDomain.CurrentDomain.BaseDirectory.Replace(Path.Combine("tests", "bin"), Path.Combine("example", "bin"));
            string program = Path.Combine(server.Folder, "program");
            Directory.CreateDirectory(program);
            // Only .dll, .exe and .config files are copied into server.Folder/program, which
            // becomes the example's startup folder.
            foreach (string file in Directory.GetFiles(built, "*.*"))
                if (file.EndsWith(".dll") || file.EndsWith(".exe") || file.EndsWith(".config"))
                    File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            string config = Path.Combine(program, "ZALRIZA.Windows.SellTicket.Example.exe.config");
            // Replacing the fixed loopback address in the copied config points the program at this
            // test's server.
            File.WriteAllText(config, File.ReadAllText(config).Replace("http://127.0.0.1:8090/", server.Url));
            ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(program, "ZALRIZA.Windows.SellTicket.Example.exe") + "\"");
            start.WorkingDirectory = program;
            start.UseShellExecute = false;
            using (Process example = Process.Start(start))
                Assert.True(example.WaitForExit(120000));
            return program;
        }

        [Fact]
        public void StartDownloadCopiesThePackageIntoTheProgramFolderAndStartsTheUpdater()
        {
            string package = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N"));
            // The package has a subfolder so that nested files are checked to be copied too.
            Directory.CreateDirectory(Path.Combine(package, "lang"));
            File.WriteAllText(Path.Combine(package, "version.txt"), "2.0.0");
            File.WriteAllText(Path.Combine(package, "lang", "zh-CN.txt"), "售票");
            using (StandInServer server = new StandInServer(package))
            {
                string program = RunExample(server);
                // The package's files replace the program's, the nested one included, and no temp
                // folder is left.
                Assert.Equal("2.0.0", File.ReadAllText(Path.Combine(program, "version.txt")));
                Assert.Equal("售票", File.ReadAllText(Path.Combine(program, "lang", "zh-CN.txt")));
                Assert.False(Directory.Exists(Path.Combine(program, "temp")));
                string started = Path.Combine(program, "AutoUpdate.log");
                // The updater runs on its own, so its log is polled for about 10 seconds.
                for (int i = 0; i < 100 && !File.Exists(started); i++) Thread.Sleep(100);
                Assert.True(File.Exists(started));
                // An empty log means that no error was posted.
                Assert.Equal("", server.Log);
            }
        }

        [Fact]
        public void StartDownloadPostsTheErrorAndStartsNoUpdaterWhenThePackageIsTruncated()
        {
            string package = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N") + ".zip");
            // A .zip package of just six bytes, which StartDownload must fail on.
            File.WriteAllBytes(package, new byte[] { 0x50, 0x4B, 0x03, 0x04, 0x14, 0x00 });
            using (StandInServer server = new StandInServer(package))
            {
                string program = RunExample(server);
                // The error is posted, and no updater is started.
                Assert.Matches("^[0-9A-F]{32}\t.+", server.Log);
                Assert.False(File.Exists(Path.Combine(program, "AutoUpdate.log")));
            }
        }

        [Fact]
        public void StartDownloadKeepsTheUnpackedFilesAndStartsNoUpdaterWhenAProgramFileCannotBeReplaced()
        {
            string package = Path.Combine(Path.GetTempPath(), "package-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(package);
            File.WriteAllText(Path.Combine(package, "version.txt"), "2.0.0");
            using (StandInServer server = new StandInServer(package))
            {
                // a program file that cannot be replaced, as one that is locked: immutable until the test ends
                string locked = Path.Combine(server.Folder, "program", "version.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(locked));
                File.WriteAllText(locked, "1.0.0");
                // chattr +i makes the file immutable, so it can't be overwritten or deleted;
                // setting it needs root or CAP_LINUX_IMMUTABLE.
                using (Process chattr = Process.Start("chattr", "+i \"" + locked + "\"")) chattr.WaitForExit();
                try
                {
                    string program = RunExample(server);
                    Assert.Equal("1.0.0", File.ReadAllText(locked));
                    // The old file survives, while the new one stays unpacked in program/temp,
                    // which the successful run removes.
                    Assert.Equal("2.0.0", File.ReadAllText(Path.Combine(program, "temp", "version.txt")));
                    Assert.Matches("^[0-9A-F]{32}\t.+", server.Log);
                    Assert.False(File.Exists(Path.Combine(program, "AutoUpdate.log")));
                }
                finally
                {
                    // Clearing the attribute in finally keeps the file and its folder deletable
                    // even when an assertion fails.
                    using (Process chattr = Process.Start("chattr", "-i \"" + locked + "\"")) chattr.WaitForExit();
                }
            }
        }

        [Fact]
        public void StartDownloadPostsTheErrorWhenTheServerHasNoPackage()
        {
            using (StandInServer server = new StandInServer())
            {
                string program = RunExample(server);
                // With no package the server answers 404, which must appear in the posted message.
                Assert.Matches("^[0-9A-F]{32}\t.*404", server.Log);
                Assert.False(File.Exists(Path.Combine(program, "AutoUpdate.log")));
            }
        }
    }
}
