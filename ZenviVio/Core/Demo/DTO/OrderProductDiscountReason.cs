/*
 * Reasons for a product discount; members take 0 to 4 in declared order.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public enum OrderProductDiscountReason
    {
        Employee,
        Promotion,
        PriceMatch,
        Damaged,
        Other
    }
}
