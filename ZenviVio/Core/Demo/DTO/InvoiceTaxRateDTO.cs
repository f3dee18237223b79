/*
 * One printed tax line: a name and an amount shown with two decimals.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class InvoiceTaxRateDTO
    {
        public string Name { get; set; }
        public decimal Value { get; set; }
    }
}
