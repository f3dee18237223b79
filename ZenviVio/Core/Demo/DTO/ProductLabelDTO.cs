/*
 * Name and price drawn on one product label.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class ProductLabelDTO
    {
        public string ProductName { get; set; }
        public decimal Price { get; set; }
    }
}
