/*
 * Carries one product entry that InvoiceDTO groups by SKU, IsVoided and IsRefunded. Within each
 * group, Quantity, Price, OriginalNonMemberPrice and PriceWithDiscount are summed, and the
 * remaining values, including the discount list, come from the group's first entry.
 */
using System;
using System.Collections.Generic;

namespace ZenviVio.Core.Demo.DTO
{
    public class InvoiceProductDTO
    {
        internal object showOriginalNonMemberPrice;

        /// <summary>
        /// Each entry prints as its Text and Amount, but only when the line has no DiscountText.
        /// </summary>
        public class ProductDiscountListDTO
        {
            public int Id { get; set; }
            public decimal Amount { get; set; }
            public decimal Percentage { get; set; }
            public string Text { get; set; }
            public string Type { get; set; }
        }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public string SKU { get; set; }
        public bool IsUnitProduct { get; set; }
        public decimal PricePerUnit { get; set; }
        public double Quantity { get; set; }
        public decimal Price { get; set; }
        public OrderProductDiscountReason? OrderProductDiscountReason { get; set; }
        public string DiscountText { get; set; }
        public decimal PriceWithDiscount { get; set; }
        public bool IsVoided { get; set; }
        public string LotNumber { get; set; }
        public bool IsRefunded { get; set; }
        public decimal OriginalNonMemberPrice { get; set; }
        public List<ProductDiscountListDTO> ProductDiscountList { get; set; }
    }
}
