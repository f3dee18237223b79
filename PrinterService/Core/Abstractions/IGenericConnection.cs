/*
 * Exposes a settable ESCPOS_NET BasePrinter for connections built on that library.
 */
using ESCPOS_NET;

namespace PrinterService.Core.Abstractions
{
    public interface IGenericConnection
    {
        BasePrinter Printer { get; set; }
    }
}
