/*
 * Holds the printer connection passed in and implements the drawer helper contract.
 * CheckDrawStatus returns false on every call, and the two port methods and OpenDrawer have empty
 * bodies.
 */
using StarMicronics.StarIO;
using PrinterService.Core.Abstractions;
using TeltaTia.Core.DTO;

namespace PrinterService.Helpers
{
    public class DrawerHelper : IDrawerHelper
    {
        StarPrinterStatus _printerStatus;
        readonly IPrinterConnection _starConnection;

        public DrawerHelper(IPrinterConnection starConnection)
        {
            _starConnection = starConnection;
        }

        public bool CheckDrawStatus()
        {
            bool isOpen = false;
            return isOpen;
        }

        public void Printer_Lan()
        {
        }

        public void Printer_USB()
        {
        }
        private static readonly byte[] DRAWER_CMD_D1 = new byte[] { 27, 0x70, 0, 25, 250 };
        public void OpenDrawer()
        {

        }
    }

}
