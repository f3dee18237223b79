/*
 * Checks the HTTP front of the service and how it starts. One test sends a CORS preflight, an
 * empty body and then a real command to one running service. The other expects startup to throw
 * when the configured printer address has no listener.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xunit;

namespace PrinterService.Tests
{
    public class ServiceTests : IDisposable
    {
        private readonly TestPrinter _printer = new TestPrinter();

        public void Dispose() => _printer.Dispose();

        [Fact]
        public void StartedServiceAnswersPreflightAndRefusesAnEmptyBodyWithoutStopping()
        {
            var service = new TestService().Start();

            // An OPTIONS request must get 200 with a wildcard origin and exactly "POST, OPTIONS"
            // as the allowed methods.
            var preflight = service.Post("", new HttpMethod("OPTIONS"));
            Assert.Equal(HttpStatusCode.OK, preflight.StatusCode);
            Assert.Equal("*", preflight.Headers.GetValues("Access-Control-Allow-Origin").Single());
            Assert.Equal("POST, OPTIONS", preflight.Headers.GetValues("Access-Control-Allow-Methods").Single());
            Assert.Equal(HttpStatusCode.BadRequest, service.Post("").StatusCode);
            // The drawer command is answered "OK" after the empty-body refusal, which shows that
            // the refusal did not stop the listener.
            Assert.Equal("OK", service.Post(TestService.Request("OPEN DRAWER", null)).Content.ReadAsStringAsync().Result);
        }

        [Fact]
        public void StartFailsWhenThePrinterDoesNotAnswer()
        {
            var service = new TestService(settings => settings.ThermalPrinter = "TCP:127.0.0.2");

            Assert.ThrowsAny<Exception>(() => service.Start());
        }
    }
}
