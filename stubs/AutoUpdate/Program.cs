// Stand-in for the separate updater program ZALRIZA.Windows.AutoUpdate.exe, which is not part of this code:
// it records that it was started, as a line in AutoUpdate.log beside itself, and exits.
using System;
using System.IO;

namespace ZALRIZA.Windows.AutoUpdate
{
    internal static class Program
    {
        private static void Main()
        {
            string folder = Path.GetDirectoryName(typeof(Program).Assembly.Location);
            File.AppendAllText(Path.Combine(folder, "AutoUpdate.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " started" + Environment.NewLine);
        }
    }
}
