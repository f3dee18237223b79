/*
 * Receipt fields for another kind of gift card transaction, filled from request JSON by property
 * name. Amount is the only decimal; the balance fields are strings printed as given.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class PaystoneGiftCardDTO
    {
        public string CompanyName { get; set; }
        public string WebSite { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }
        public string WorkStationNumber { get; set; }
        public string EmployeeNumber { get; set; }
        public string InvoiceNumber { get; set; }
        public string CardNumber { get; set; }
        public string TransactionType { get; set; }
        /// <summary>
        /// Defaults to 0 when the JSON omits it.
        /// </summary>
        public decimal Amount { get; set; }
        public string TransactionNumber { get; set; }
        public string BalanceInfo { get; set; }
        public string AvailableDollars { get; set; }
    }
}
