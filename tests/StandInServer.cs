/*
 * Each instance runs server.py from the current directory with python3, as a child process on its
 * own loopback port and in its own temporary folder. The constructor waits until the port accepts
 * connections, and Dispose kills the process. Url and Log give tests the address and what the
 * server has logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace ZALRIZA.Windows.SellTicket.Tests
{
    // starts stubs/server.py on a free port, in a folder of its own where its setapperror.log lands
    public sealed class StandInServer : IDisposable
    {
        public readonly int Port = FreePort();
        /// <summary>
        /// A new GUID per instance keeps each server's folder, and so its log, apart from those of
        /// other tests.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N"));
        private readonly Process process;

        public StandInServer(string updateFolder = null)
        {
            Directory.CreateDirectory(Folder);
            // A null updateFolder concatenates as empty, so the script gets "" as its second
            // argument after the port.
            ProcessStartInfo start = new ProcessStartInfo("python3", "\"" + Path.GetFullPath("server.py") + "\" " + Port + " \"" + updateFolder + "\"");
            start.WorkingDirectory = Folder;
            start.UseShellExecute = false;
            process = Process.Start(start);
            // Up to 100 connection tries 100 ms apart, about 10 seconds; if the port never opens,
            // the constructor returns without error.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    new TcpClient("127.0.0.1", Port).Close();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }
        }

        public string Url
        {
            get { return "http://127.0.0.1:" + Port + "/"; }
        }

        public string Log
        {
            get
            {
                string log = Path.Combine(Folder, "setapperror.log");
                // No log file means the server has logged nothing, which reads as an empty string.
                return File.Exists(log) ? File.ReadAllText(log) : "";
            }
        }

        public static int FreePort()
        {
            // Binding port 0 on loopback makes the OS pick an unused port; the listener is stopped
            // so that the server can bind that port.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // WaitForExit after Kill ensures the server has stopped before the next test starts
            // its own.
            process.Kill();
            process.WaitForExit();
        }
    }
}
