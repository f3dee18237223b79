/*
 * Declares an asynchronous printer connection check for a host and string port, defaulting to 500
 * ms.
 */
using System.Threading.Tasks;

namespace PrinterService.Core.Abstractions
{
    public interface ILANPrinterStatus
    {
        Task<bool> IsPrinterConnected(string host, string port, int timeoutMs = 500);
    }
}
