/*
 * One discount line on an invoice: its label and amount.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class InvoiceDiscountDTO
    {
        public string Text { get; set; }
        public decimal Value { get; set; }
    }
}
