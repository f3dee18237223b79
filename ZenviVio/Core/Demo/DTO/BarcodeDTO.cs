/*
 * Holds one string Value and nothing else, with no checks or behaviour.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class BarcodeDTO
    {
        public string Value { get; set; }
    }
}
