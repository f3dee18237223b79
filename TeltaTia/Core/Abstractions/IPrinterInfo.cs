/*
 * Read-only description of the receipt printer: its name, emulation, address and connection state.
 */
using StarMicronics.StarIOExtension;

namespace TeltaTia.Core.Abstractions
{
    public interface IPrinterInfo
    {
        string PrinterName { get; }
        Emulation Vendor { get; }
        string PrinterIP { get; }
        bool IsConnected { get; }
    }
}
