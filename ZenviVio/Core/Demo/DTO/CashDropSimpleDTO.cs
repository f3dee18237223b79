/*
 * Holds a decimal amount together with its time as already formatted text, with no behaviour.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class CashDropSimpleDTO
    {
        public decimal Amount { get; set; }
        public string TimeText { get; set; }
    }
}
