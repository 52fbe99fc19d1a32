/*
 * Starts python3 servers on a loopback port chosen by FreePort: a pyftpdlib FTP server, the same
 * server with Windows-style directory listings from a generated script, or an aiosmtpd SMTP
 * server. The private constructor launches the process and blocks until a TCP connect to the port
 * succeeds, so a caller can use Port at once. The child's standard output is collected in Output
 * for tests to search, and standard error is read and dropped. Dispose kills the process, so tests
 * create servers in using blocks.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace fensarex.Backup.Tests
{
    /// <summary>
    /// Starts one of Debian's Python servers on a free loopback port and stops it on Dispose.
    /// </summary>
    public sealed class LoopbackServer : IDisposable
    {
        /// <summary>
        /// The child process this instance owns; Dispose kills it.
        /// </summary>
        private readonly Process process;

        private LoopbackServer(string arguments, int port)
        {
            Port = port;
            process = Process.Start(new ProcessStartInfo("/usr/bin/python3", arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true
            });
            // The handler runs on a thread-pool thread while a test may read Output, hence the
            // lock; at end of stream e.Data is null and AppendLine then adds only a line break.
            process.OutputDataReceived += (s, e) => { lock (Output) Output.AppendLine(e.Data); };
            // Standard error is read but dropped, so a full pipe buffer cannot stall the child.
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();

            // Polls up to 100 times with a 100 ms sleep after each refused connect, about ten
            // seconds before giving up.
            for (int i = 0; i < 100; i++)
            {
                try
                {
                    // A completed connect shows the server is listening; the probe connection is
                    // closed right away.
                    using (new TcpClient("127.0.0.1", port))
                    {
                        return;
                    }
                }
                catch (SocketException)
                {
                    Thread.Sleep(100);
                }
            }

            throw new InvalidOperationException("server did not start: " + arguments);
        }

        public int Port { get; private set; }

        public System.Text.StringBuilder Output { get; } = new System.Text.StringBuilder();

        /// <summary>
        /// Binding port 0 lets the OS choose a free loopback port, which is read back and released
        /// for the server to bind.
        /// </summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary>FTP server (pyftpdlib) serving <paramref name="root"/> to user "backup", password "secret".</summary>
        public static LoopbackServer Ftp(string root)
        {
            int port = FreePort();
            Directory.CreateDirectory(root);
            // pyftpdlib options: -i and -p set the listen address and port, -w allows writes, -d
            // sets the served folder, and -u and -P set the single login.
            return new LoopbackServer(string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d {1} -u backup -P secret", port, root), port);
        }

        /// <summary>The same FTP server, listing directories as a Windows server does: "12-14-26  05:45AM  &lt;DIR&gt;  name".</summary>
        public static LoopbackServer WindowsFtp(string root)
        {
            int port = FreePort();
            // The script is written to a fixed name in the temp folder and overwritten on each
            // call.
            string script = Path.Combine(Path.GetTempPath(), "fensarex-windows-ftp.py");
            // format_list is overridden so each entry is a two-digit month-day-year date, a
            // 12-hour time with AM/PM, then "<DIR>" padded or the size right-aligned in 14
            // columns, then the name; the doubled backslashes reach Python as \r\n line ends.
            File.WriteAllText(script, string.Join("\n",
                "import os, sys, time",
                "from pyftpdlib.authorizers import DummyAuthorizer",
                "from pyftpdlib.filesystems import AbstractedFS",
                "from pyftpdlib.handlers import FTPHandler",
                "from pyftpdlib.servers import FTPServer",
                "class WindowsListing(AbstractedFS):",
                "    def format_list(self, basedir, listing, ignore_err=True):",
                "        for name in listing:",
                "            path = os.path.join(basedir, name)",
                "            size = '<DIR>         ' if os.path.isdir(path) else '%14d' % os.stat(path).st_size",
                "            yield ('%s       %s %s\\r\\n' % (time.strftime('%m-%d-%y  %I:%M%p', time.localtime(os.stat(path).st_mtime)), size, name)).encode()",
                "authorizer = DummyAuthorizer()",
                "authorizer.add_user('backup', 'secret', sys.argv[2], perm='elradfmw')",
                "FTPHandler.authorizer = authorizer",
                "FTPHandler.abstracted_fs = WindowsListing",
                "FTPServer(('127.0.0.1', int(sys.argv[1])), FTPHandler).serve_forever()"));
            // The script takes the port from sys.argv[1] and the served folder from sys.argv[2].
            return new LoopbackServer(string.Format("{0} {1} {2}", script, port, root), port);
        }

        /// <summary>SMTP server (aiosmtpd) that prints each message it receives.</summary>
        public static LoopbackServer Smtp()
        {
            int port = FreePort();
            // -u turns off Python's output buffering, so each printed message reaches Output while
            // the server runs.
            return new LoopbackServer(string.Format("-u -m aiosmtpd -n -l 127.0.0.1:{0}", port), port);
        }

        public void Dispose()
        {
            try
            {
                // Kill throws InvalidOperationException once the process has exited; the catch
                // keeps Dispose from throwing then.
                process.Kill();
                process.WaitForExit(5000);
            }
            catch (InvalidOperationException)
            {
            }
        }
    }
}
