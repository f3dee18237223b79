/*
 * Reports whether a host accepts a TCP connection within timeoutMs by racing the connect against a
 * delay; a refused connect finishes first but leaves Connected false.
 */
using System.Net.Sockets;
using System.Threading.Tasks;
using PrinterService.Core.Abstractions;

namespace PrinterService.Helpers
{
    public class LANPrinterStatus : ILANPrinterStatus
    {
        /// <summary>
        /// Whether the printer accepts a TCP connection within the time-out.
        /// </summary>
        public async Task<bool> IsPrinterConnected(string host, string port, int timeoutMs = 500)
        {
            using (var client = new TcpClient())
            {
                // A non-numeric port throws here, before any waiting.
                var connect = client.ConnectAsync(host, int.Parse(port));
                return await Task.WhenAny(connect, Task.Delay(timeoutMs)) == connect && client.Connected;
            }
        }
    }
}
