/*
 * Builds the receipt printer's description from settings once, at construction. PrinterIP is
 * everything after the first ':' in the name, the whole name when there is none, and null when the
 * name is null. IsConnected starts false.
 */
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;

namespace TeltaTia.Core.DTO
{
    public class PrinterInfo : IPrinterInfo
    {
        public string PrinterName { get; set; }
        public Emulation Vendor { get; set; }
        public string PrinterIP { get; set; }
        public bool IsConnected { get; set; }

        public PrinterInfo(IApplicationSettings applicationSettings)
        {
            PrinterName = applicationSettings.ThermalPrinter;
            Vendor = applicationSettings.Vendor;
            // "TCP:127.0.0.1" -> "127.0.0.1"
            PrinterIP = PrinterName?.Substring(PrinterName.IndexOf(':') + 1);
        }
    }
}
