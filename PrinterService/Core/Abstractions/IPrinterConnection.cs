/*
 * Declares a printer connection lifecycle: connect, check drawer and printer, build StarIO
 * commands, print them, release the port.
 */
using StarMicronics.StarIOExtension;

namespace PrinterService.Core.Abstractions
{
    public interface IPrinterConnection
    {
        void Connect();
        bool CheckDrawer();
        bool CheckPrinter();
        ICommandBuilder CreateCommander();
        void ReleasePort();
        void Print(ICommandBuilder commanders);
    }
}
