/*
 * Store credit voucher fields, filled from request JSON: the issuing company's contact lines,
 * register, code, remaining value and expiry. EndDate stays DateTime.MinValue when absent.
 */
using System;

namespace ZenviVio.Core.Demo.DTO
{
    public class StoreCreditDTO
    {
        public string CompanyName { get; set; }
        public string CompanyWebSite { get; set; }
        public string CompanyAddress { get; set; }
        public string CompanyCity { get; set; }
        public string CompanyStateProvince { get; set; }
        public string CompanyPostalCode { get; set; }
        public string CompanyCountry { get; set; }
        public string CompanyPhone { get; set; }
        public string Register { get; set; }
        public string Code { get; set; }
        public decimal CurrentValue { get; set; }
        public DateTime EndDate { get; set; }
    }
}
