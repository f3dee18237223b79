/*
 * Provides the harness the service tests share. TestService builds the dependency container from
 * the settings file and gives each instance its own listener port. Tests can then start the
 * service, send HTTP requests, call commands directly, collect cups-pdf output or run an external
 * program. TestPrinter stands in for the network printer on port 9100: it records every byte it
 * receives and answers status requests. Parallel test runs are disabled for the whole assembly,
 * because the tests share port 9100, the scale path and the PDF folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using PrinterService.Core.Abstractions;
using PrinterService.Helpers;
using TeltaTia.Core.Abstractions;
using TeltaTia.Core.DTO;
using TeltaTia.Infrastructure;
using Xunit;
using ZenviVio.Core.Demo.DTO;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PrinterService.Tests
{
    /// <summary>
    /// The service wired as Program wires it, on the shipped settings file, started through testStart().
    /// </summary>
    public class TestService
    {
        /// <summary>
        /// Interlocked.Increment is called before the port is used, so the first instance listens
        /// on 18081 and each later one gets the next port.
        /// </summary>
        private static int _nextPort = 18080;

        public ServiceProvider Provider { get; }
        public string Url { get; }

        public TestService(Action<ApplicationSettings> configure = null)
        {
            int port = Interlocked.Increment(ref _nextPort);
            var collection = new ServiceCollection();
            collection.AddSingleton<IServiceSettings, ServiceSettings>();
            collection.AddSingleton<IApiHelper, ApiHelper>();
            collection.AddSingleton<ISelectCommands, SelectCommans>();
            // Settings are loaded from the file first, then pointed at loopback and this
            // instance's port. The configure callback runs last, so a test's overrides win over
            // both.
            collection.AddSingleton<IApplicationSettings>(sp =>
            {
                var app = new ApplicationSettings(sp.GetRequiredService<IServiceSettings>());
                app.Load();
                app.IPListener = "127.0.0.1";
                app.PortListener = port;
                configure?.Invoke(app);
                return app;
            });
            collection.AddSingleton<ILANPrinterStatus, LANPrinterStatus>();
            collection.AddSingleton<IDrawerHelper, DrawerHelper>();
            collection.AddSingleton<ILabelPrinterHelper, LabelPrinterHelper>();
            collection.AddSingleton<ILoggerHelper, LoggerHelper>();
            collection.AddSingleton<IPrinterInfo, PrinterInfo>();
            collection.AddSingleton<GenericConnection>();
            collection.AddSingleton<StarConnection>();
            // PrinterHelper and PrinterService are transient, and every other registration is a
            // singleton, so all of them share one settings object.
            collection.AddTransient<PrinterHelper>();
            collection.AddTransient<global::PrinterService.PrinterService>();
            Provider = collection.BuildServiceProvider();
            Url = $"http://127.0.0.1:{port}/print/";
        }

        public TestService Start()
        {
            // testStart is what connects to the printer, so a printer that does not answer makes
            // Start throw.
            Provider.GetRequiredService<global::PrinterService.PrinterService>().testStart();
            return this;
        }

        public bool Execute(string command, object data = null)
        {
            // Calls the command handler directly, without HTTP. Data is serialized to a JSON
            // string, or passed as null when absent.
            return Provider.GetRequiredService<IApiHelper>().ExecuteCommand(new RequestDTO { Command = command, Data = data == null ? null : JsonConvert.SerializeObject(data) }, null);
        }

        public HttpResponseMessage Post(string body, HttpMethod method = null)
        {
            using (var client = new HttpClient())
            {
                var message = new HttpRequestMessage(method ?? HttpMethod.Post, Url) { Content = new StringContent(body) };
                // Closing the connection after each request makes every call open a fresh socket
                // to the listener.
                message.Headers.ConnectionClose = true;
                var response = client.SendAsync(message).Result;
                // The body is buffered, so callers can still read it after the HttpClient is
                // disposed.
                response.Content.LoadIntoBufferAsync().Wait();
                return response;
            }
        }

        public static string Request(string command, object data)
        {
            // Builds the body the endpoint reads: an object with Command and Data, where a null
            // Data is written as JSON null.
            return JsonConvert.SerializeObject(new { Command = command, Data = data });
        }

        /// <summary>
        /// The PDF files that cups-pdf writes for the jobs of action, once count of them are there.
        /// </summary>
        public static List<string> PrintedPdfs(Action action, int count = 1)
        {
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF");
            Directory.CreateDirectory(folder);
            // Files already in ~/PDF are recorded first, so only files the action creates are
            // counted.
            var before = new HashSet<string>(Directory.GetFiles(folder, "*.pdf"));
            action();
            var deadline = DateTime.Now.AddSeconds(30);
            List<string> added;
            do
            {
                Thread.Sleep(1000);
                added = Directory.GetFiles(folder, "*.pdf").Where(file => !before.Contains(file)).ToList();
            } while (added.Count < count && DateTime.Now < deadline);
            // Polls once a second for up to 30 seconds, then waits one more second. It can return
            // fewer than count files if the deadline passes.
            Thread.Sleep(1000);
            return added;
        }

        public static string Run(string program, string arguments)
        {
            var info = new System.Diagnostics.ProcessStartInfo(program, arguments) { UseShellExecute = false, RedirectStandardOutput = true };
            using (var process = System.Diagnostics.Process.Start(info))
            {
                // Standard output is read to the end before WaitForExit, so a full pipe cannot
                // block the child process while it waits.
                string output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return output;
            }
        }
    }

    /// <summary>
    /// An ESC/POS network printer on 127.0.0.1:9100 for the tests: keeps what it receives and answers the
    /// automatic status back (GS a n) and real-time status (DLE EOT n) requests: online.
    /// </summary>
    public class TestPrinter : IDisposable
    {
        private readonly TcpListener _listener = new TcpListener(IPAddress.Loopback, 9100);
        private readonly MemoryStream _received = new MemoryStream();

        public TestPrinter()
        {
            // ReuseAddress lets each test class bind port 9100 again right after an earlier
            // instance has stopped.
            _listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            _listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public byte[] Received
        {
            get { lock (_received) return _received.ToArray(); }
        }

        public string Text => Encoding.GetEncoding("ibm00858").GetString(Received);

        public void Clear()
        {
            lock (_received) _received.SetLength(0);
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    // Each connection gets its own background thread. Stopping the listener makes
                    // AcceptTcpClient throw SocketException, which ends this loop.
                    var client = _listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException)
            {
                // stopped
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                var stream = client.GetStream();
                var buffer = new byte[65536];
                int read;
                try
                {
                    while ((read = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        lock (_received) _received.Write(buffer, 0, read);
                        // Requests are matched only within one read. A sequence split across two
                        // reads gets no reply. GS a must have a nonzero n to get the four-byte
                        // reply, and DLE EOT gets the one-byte reply.
                        for (int i = 0; i + 2 < read; i++)
                        {
                            if (buffer[i] == 0x1D && buffer[i + 1] == 0x61 && buffer[i + 2] != 0)
                                stream.Write(new byte[] { 0x14, 0, 0, 0x0F }, 0, 4);
                            else if (buffer[i] == 0x10 && buffer[i + 1] == 0x04)
                                stream.Write(new byte[] { 0x12 }, 0, 1);
                        }
                    }
                }
                catch (IOException)
                {
                    // the service closed the connection
                }
            }
        }

        public void Dispose()
        {
            _listener.Stop();
        }
    }
}
