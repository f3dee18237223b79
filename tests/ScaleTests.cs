/*
 * Checks the "GET WEIGHT" request against a scale reached at a filesystem path. One test starts a
 * Python stub that serves a fixed weight at that path. The other leaves the path empty and expects
 * a refusal. Both tests hold the test printer on port 9100 for their lifetime.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using Xunit;

namespace PrinterService.Tests
{
    public class ScaleTests : IDisposable
    {
        private readonly TestPrinter _printer = new TestPrinter();
        /// <summary>
        /// A fixed temp path serves as the scale port. Each test deletes it first, so a file left
        /// by an earlier run cannot count as a live scale.
        /// </summary>
        private readonly string _scalePort = Path.Combine(Path.GetTempPath(), "printer-service-scale");

        public void Dispose() => _printer.Dispose();

        [Fact]
        public void WeightIsReadFromTheScaleAndAnsweredFormatted()
        {
            string scale = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/scale.py");
            File.Delete(_scalePort);
            // The stub gets the port path and the weight it should report, -0.50.
            using (var process = Process.Start(new ProcessStartInfo("python3", $"\"{scale}\" {_scalePort} -0.50") { UseShellExecute = false }))
            {
                var service = new TestService(settings => settings.ScalePort = _scalePort).Start();
                // Polls for the port file up to 50 times at 100 ms each, about 5 seconds, before
                // sending the request.
                for (int wait = 0; wait < 50 && !File.Exists(_scalePort); wait++) Thread.Sleep(100);

                var response = service.Post(TestService.Request("GET WEIGHT", null));

                // The stub is killed before the asserts, so a failing assert does not leave it
                // running. Disposing the Process does not end it.
                process.Kill();
                Assert.Equal(HttpStatusCode.OK, response.StatusCode);
                // The whole response body is compared, including its two leading spaces.
                Assert.Equal("  SCALE,-0.50", response.Content.ReadAsStringAsync().Result);
            }
        }

        [Fact]
        public void NoScaleAtThePortIsRefused()
        {
            File.Delete(_scalePort);
            var service = new TestService(settings => settings.ScalePort = _scalePort).Start();

            Assert.Equal(HttpStatusCode.BadRequest, service.Post(TestService.Request("GET WEIGHT", null)).StatusCode);
            // After refusing the weight request, the service must still answer a direct connection
            // test.
            Assert.True(service.Execute("TEST CONNECTION"));
        }
    }
}
