/*
 * Declares a drawer status check, LAN and USB printer methods, and drawer opening.
 */
namespace PrinterService.Core.Abstractions
{
    public interface IDrawerHelper
    {
        bool CheckDrawStatus();
        void Printer_Lan();
        void Printer_USB();
        void OpenDrawer();
    }
}
