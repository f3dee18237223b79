/*
 * Carries a gift card transaction's receipt fields, filled from request JSON by property name.
 * Only the two amounts are decimals; balances, codes and texts are strings printed as sent, so any
 * field the request omits stays null rather than empty.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class GiftCardDTO
    {
        public string CompanyName { get; set; }
        public string WebSite { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }
        public string TerminalId { get; set; }
        public string TransactionDescription { get; set; }
        public string ResponseText { get; set; }
        public string ResponseCode { get; set; }
        public string CardDescription { get; set; }
        public string CardNumber { get; set; }
        public string CardStatus { get; set; }
        /// <summary>
        /// Decimal amounts default to 0 when the JSON leaves them out.
        /// </summary>
        public decimal TransactionAmount { get; set; }
        public decimal BenefitAmount { get; set; }
        public string RemainingBalance { get; set; }
        public string BalanceDue { get; set; }
        public string PromptText { get; set; }
        public string ReceiptText { get; set; }
        public string ReferenceNumber { get; set; }
        public string BatchNumber { get; set; }
        public string CardHolderName { get; set; }
        public string VoucherText { get; set; }
    }
}
