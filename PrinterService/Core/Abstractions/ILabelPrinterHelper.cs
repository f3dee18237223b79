/*
 * Declares printing single and double product labels from a ProductLabelDTO and product barcodes
 * from a ProductBarcodeDTO.
 */
using ZenviVio.Core.Demo.DTO;

namespace PrinterService.Core.Abstractions
{
    public interface ILabelPrinterHelper
    {
        void PrintDoubleLabel(ProductLabelDTO productLabelDTO);
        void PrintLabel(ProductLabelDTO productLabelDTO);
        void PrintProductBarcode(ProductBarcodeDTO productBarcodeDTO);
    }
}
