/*
 * Pairs a Command string with a Birchmount record made only of plain string properties. Nothing
 * here parses or checks them, so values such as Balance, Status and TimeStamp stay text until a
 * caller converts them.
 */
namespace ZenviVio.Core.Demo.DTO
{
    public class BirchmountDTO
    {

        public string Command { get; set; }

        public Birchmount Data { get; set; }

    }

    public class Birchmount
    {
        public string CompanyName { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string Province { get; set; }
        public string PostalCode { get; set; }
        public string Phone { get; set; }
        public string WebSite { get; set; }
        public string Balance { get; set; }
        public string Msg { get; set; }
        public string Status { get; set; }
        public string TimeStamp { get; set; }
        public string TransactionID { get; set; }
    }
}
