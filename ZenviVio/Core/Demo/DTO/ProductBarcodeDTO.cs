/*
 * Adds the name printed under the barcode; the encoded Value is inherited.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class ProductBarcodeDTO : BarcodeDTO
    {
        public string ProductName { get; set; }
    }
}
