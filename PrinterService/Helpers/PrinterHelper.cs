/*
 * Wraps the receipt printer connection chosen by emulation: ESC/POS uses the generic connection
 * and every other emulation uses the Star one. CreateCommander must run before receiptWriter is
 * read, because it builds the writer around the new command builder. Print reconnects first when
 * the previous print went through the generic connection.
 */
using PrinterService.Core.Abstractions;
using PrinterService.Infrastructure;
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;

namespace PrinterService.Helpers
{
    /// <summary>
    /// Prints on the receipt printer: through the Star SDK for Star emulations, through ESCPOS_NET for ESC/POS.
    /// </summary>
    public class PrinterHelper
    {
        private readonly IPrinterConnection _printerConnection;
        private readonly IPrinterInfo _printerInfo;
        /// <summary>
        /// Set after each print and read at the start of the next one.
        /// </summary>
        private bool _printerDisposed;

        public IReceiptWriter receiptWriter { get; private set; }

        public PrinterHelper(GenericConnection genericConnection, StarConnection starConnection, IPrinterInfo printerInfo)
        {
            _printerInfo = printerInfo;
            _printerConnection = printerInfo.Vendor == Emulation.EscPos ? genericConnection : starConnection;
        }

        public void Connect()
        {
            _printerConnection.Connect();
        }

        public ICommandBuilder CreateCommander()
        {
            var commander = _printerConnection.CreateCommander();
            // Only StarGraphic gets the text writer; every other emulation gets the command
            // writer.
            receiptWriter = _printerInfo.Vendor == Emulation.StarGraphic ? new TextWriter(commander) : new CommandWriter(commander);
            return commander;
        }

        public void Print(ICommandBuilder commander)
        {
            // GenericConnection.Print disposes its printer: the next print connects again.
            if (_printerDisposed)
            {
                Connect();
            }
            _printerConnection.Print(commander);
            // Recomputed on every print, so for a Star connection it stays false and no reconnect
            // happens.
            _printerDisposed = _printerConnection is GenericConnection;
        }

        public bool CheckPrinter()
        {
            return _printerConnection.CheckPrinter();
        }

        public bool CheckDrawer()
        {
            return _printerConnection.CheckDrawer();
        }
    }
}
