/*
 * Builds the printed cash-out summary for a register shift. The settings object passed to the
 * constructor supplies the logo, and the public properties, filled in by the caller, supply every
 * figure. BuildCommand makes one fixed sequence of writer calls from BeginDocument to EndDocument:
 * header, sales by tender, cash movements, refunds, optional tax lines, an optional bill and coin
 * count with its computed total, a signature block and dates, then a paper cut and a peripheral
 * command. Nullable totals and zero denomination counts decide which optional lines appear, and
 * nothing is written back to the object. AlignTabs is a separate helper that pads tab-separated
 * text lines to a fixed width.
 */
using TeltaTia.Core.Abstractions;
using StarMicronics.StarIOExtension;
using System.Text;
using System.Collections.Generic;

namespace ZenviVio.Core.Demo.DTO
{
    /// <summary>
    /// Renders through IReciepts. BuildCommand reads the properties directly, so they must all be
    /// set before it runs.
    /// </summary>
    public class CashOutDTO : IReciepts
    {
        /// <summary>
        /// Read at print time only, for the logo check and the logo path at the top of the receipt.
        /// </summary>
        readonly IApplicationSettings _applicationSettings;
        public string CompanyName { get; set; }
        public string EmployeeName { get; set; }
        public string Register { get; set; }
        public decimal CashToReceive { get; set; }
        public decimal CashSale { get; set; }
        public decimal DebitSale { get; set; }
        public decimal CreditSale { get; set; }
        public decimal GiftSale { get; set; }
        public decimal TotalSale { get; set; }
        public decimal CashIn { get; set; }
        public decimal CashRefund { get; set; }
        public decimal DebitReturn { get; set; }
        public decimal CreditReturn { get; set; }
        public decimal StoreCreditReturn { get; set; }
        public decimal GiftCardReturn { get; set; }
        public decimal Tips { get; set; }
        public int CashTransactionCount { get; set; }
        public int DebitTransactionCount { get; set; }
        public int CreditTransactionCount { get; set; }
        public int GiftTransactionCount { get; set; }
        public string CashoutDate { get; set; }
        /// <summary>
        /// Each entry prints one negative "Cash Drop" line. The list must be non-null when
        /// BuildCommand runs because it is enumerated without a check; an empty list prints
        /// nothing.
        /// </summary>
        public List<CashDropSimpleDTO> CashDrops { get; set; }
        /// <summary>
        /// Denomination counts. Any count above zero turns on the Bill/Coin Count section, and each
        /// count is multiplied by its face value, from 100 down to 0.05, to form the printed total.
        /// </summary>
        public int HundredBill { get; set; }
        public int FiftyBill { get; set; }
        public int TwentyBill { get; set; }
        public int TenBill { get; set; }
        public int FiveBill { get; set; }
        public int TwoCoin { get; set; }
        public int OneCoin { get; set; }
        public int TwentyFiveCoin { get; set; }
        public int TenCoin { get; set; }
        public int FiveCoin { get; set; }
        public decimal TotalSalesExcludingTax { get; set; }
        public decimal TotalSalesIncludingTax { get; set; }
        /// <summary>
        /// Nullable tax totals: null leaves the line out entirely, while zero still prints $0.00.
        /// </summary>
        public decimal? HstTaxTotal { get; set; }
        public decimal? GstTaxTotal { get; set; }
        public decimal? PstTaxTotal { get; set; }
        public decimal? VapePstTaxTotal { get; set; }
        public decimal? PstSkTaxTotal { get; set; }
        public decimal? QstTaxTotal { get; set; }
        /// <summary>
        /// Like the tax totals, these three print only when they have a value, each at its own
        /// place: void after the tender lines, refund after the cash drops, and expected cash after
        /// the refund breakdown.
        /// </summary>
        public decimal? TotalRefundIncludingTax { get; set; }
        public decimal? TotalVoidTransactions { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal? ExpectedCashToReceive { get; set; }

        /// <summary>
        /// The settings are stored, not read, here, so the logo fields are taken at print time.
        /// </summary>
        public CashOutDTO(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        /// <summary>
        /// Sends the receipt to the writer as one sequence of calls between BeginDocument and
        /// EndDocument. Lines appear in the order the calls are made, so moving a block moves it on
        /// paper.
        /// </summary>
        public void BuildCommand(IReceiptWriter writer)
        {
            writer.BeginDocument();
            // The test reads PictureURL but the image passed is LogoPath, so both settings affect
            // whether and what is printed.
            if (!string.IsNullOrEmpty(_applicationSettings.PictureURL))
            {
                writer.AppendBitmap(_applicationSettings.LogoPath, true);
            }
            writer.AppendLineFeed();
            // The company name is skipped when null, empty or whitespace. When shown it is
            // centered and bold, and emphasis is turned off right after it.
            if (!string.IsNullOrWhiteSpace(CompanyName))
            {
                writer.AppendAlignment(AlignmentPosition.Center);
                writer.AppendFontStyle(FontStyleType.A);
                writer.AppendEmphasis(true);
                writer.Append(CompanyName);
                writer.AppendEmphasis(false);
                writer.AppendLineFeed();
            }
            writer.AppendAlignment(AlignmentPosition.Center);
            writer.AppendFontStyle(FontStyleType.A);
            writer.Append("CASH OUT");
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.Append("--------------------    --------------------");
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Employee Name : {0}", this.EmployeeName ));
            writer.AppendLineFeed();
            writer.Append(string.Format("Terminal {0}", this.Register));
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            // Sets a tab stop at column 36 once, so the tab in each money line below moves its
            // amount toward that column.
            writer.AppendHorizontalTabPosition(new[] { 36 });
            writer.AppendAlignment(AlignmentPosition.Left);
            // The {0:N2} format gives group separators and two decimals in the current culture, so
            // 1234.5 prints as $1,234.50.
            writer.Append(string.Format("Total Sales (including tax): \t ${0:N2}", this.TotalSalesIncludingTax));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Total Sales (not incluing tax): \t ${0:N2}", this.TotalSalesExcludingTax));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Total Discount: \t ${0:N2}", this.DiscountTotal));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Total Tips: \t ${0:N2}", this.Tips));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            // Each tender line pairs a transaction count with its amount. The amount is
            // pre-formatted with ToString("N2"), which gives the same text as {0:N2}.
            writer.Append(string.Format("Cash ({0} transactions): \t ${1}", this.CashTransactionCount , this.CashSale.ToString("N2")));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Debit ({0} transactions): \t ${1}", this.DebitTransactionCount, this.DebitSale.ToString("N2")));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Credit ({0} transactions): \t ${1}", this.CreditTransactionCount, this.CreditSale.ToString("N2")));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("GiftCard ({0} transactions): \t ${1}", this.GiftTransactionCount, this.GiftSale.ToString("N2")));
            writer.AppendLineFeed();
            // A decimal? that has a value boxes as a plain decimal, so :N2 still applies. The
            // HasValue check keeps a null from ever reaching the format.
            if (this.TotalVoidTransactions.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Void Transactions: \t ${0:N2}", this.TotalVoidTransactions));
                writer.AppendLineFeed();
            }
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Cash In: \t ${0:N2}",this.CashIn));
            writer.AppendLineFeed();
            // Each drop prints with a leading minus and its own time text. A null list throws
            // here; an empty one adds no lines.
            foreach (var cashDrop in CashDrops)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Cash Drop on {0} : \t -${1}", cashDrop.TimeText, cashDrop.Amount.ToString("N2")));
                writer.AppendLineFeed();
            }
            if (this.TotalRefundIncludingTax.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total Refund (including tax): \t ${0:N2}", this.TotalRefundIncludingTax));
                writer.AppendLineFeed();
            }
            writer.AppendAlignment(AlignmentPosition.Left);
            // The five refund lines always print, even at zero, unlike the nullable total refund
            // above.
            writer.Append(string.Format("Cash Refund: \t ${0}", this.CashRefund.ToString("N2")));
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Credit Refund: \t ${0}", this.CreditReturn.ToString("N2")));
            writer.AppendLineFeed(); 
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Debit Refund: \t ${0}", this.DebitReturn.ToString("N2")));
            writer.AppendLineFeed(); 
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Gift Card Refund: \t ${0}", this.GiftCardReturn.ToString("N2")));
            writer.AppendLineFeed(); 
            writer.AppendAlignment(AlignmentPosition.Left);
            writer.Append(string.Format("Store Credit Refund: \t ${0}", this.StoreCreditReturn.ToString("N2")));
            writer.AppendLineFeed();
            if (this.ExpectedCashToReceive.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                // The interpolation has already formatted the value as N2 before string.Format
                // receives the finished string.
                writer.Append(string.Format($"Expected Cash to Receive: \t ${this.ExpectedCashToReceive:N2}"));
                writer.AppendLineFeed();
            }
            // Each tax total prints only when set, in the fixed order HST, GST, PST, Vape PST, PST
            // SK, QST.
            if (this.HstTaxTotal.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total HST Tax: \t ${0:N2}", this.HstTaxTotal));
                writer.AppendLineFeed();
            }
            if (this.GstTaxTotal.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total GST Tax: \t ${0:N2}", this.GstTaxTotal));
                writer.AppendLineFeed();
            }
            if (this.PstTaxTotal.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total PST Tax:\t ${0:N2}", this.PstTaxTotal));
                writer.AppendLineFeed();
            }
            if (this.VapePstTaxTotal.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total Vape PST Tax: \t ${0:N2}", this.VapePstTaxTotal));
                writer.AppendLineFeed();
            }
            if (this.PstSkTaxTotal.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total PST SK Tax: \t ${0:N2}", this.PstSkTaxTotal));
                writer.AppendLineFeed();
            }
            if (this.QstTaxTotal.HasValue)
            {
                writer.AppendAlignment(AlignmentPosition.Left);
                writer.Append(string.Format("Total QST Tax: \t ${0:N2}", this.QstTaxTotal));
                writer.AppendLineFeed();
            }
            // The section opens only if at least one count is positive. Negative counts neither
            // open it nor get their own line, but they still enter the total when another count
            // opens the section.
            if (this.HundredBill > 0 || this.FiftyBill > 0 || this.TwentyBill > 0 || this.TenBill > 0 || this.FiveBill > 0 || this.TwoCoin > 0
                || this.OneCoin > 0 || this.TwentyFiveCoin > 0 || this.TenCoin > 0 || this.FiveCoin > 0)
            {
                // The literals .25, .1 and .05 make bankTotal a double, not a decimal. For
                // example, 2 × $100, 1 × $5 and 3 quarters give 200 + 5 + 0.75 = 205.75, printed
                // as "Total: $205.75".
                var bankTotal = (this.HundredBill * 100) + (this.FiftyBill * 50) + (this.TwentyBill * 20) + (this.TenBill * 10) + (this.FiveBill * 5)
                    + (this.TwoCoin * 2) + (this.OneCoin * 1) + (this.TwentyFiveCoin * .25) + (this.TenCoin * .1) + (this.FiveCoin * .05);
                writer.AppendLineFeed();
                writer.AppendLineFeed();
                writer.Append(string.Format("Bill/Coin Count:"));
                // Each positive denomination gets a right-aligned line preceded by two line feeds.
                // Zero counts are skipped, so the list can be shorter than ten entries.
                if (this.HundredBill > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$100 x {0}", this.HundredBill.ToString()));
                }
                if (this.FiftyBill > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$50 x {0}", this.FiftyBill.ToString()));
                }
                if (this.TwentyBill > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$20 x {0}", this.TwentyBill.ToString()));
                }
                if (this.TenBill > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$10 x {0}", this.TenBill.ToString()));
                }
                if (this.FiveBill > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$5 x {0}", this.FiveBill.ToString()));
                }
                if (this.TwoCoin > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$2 x {0}", this.TwoCoin.ToString()));
                }
                if (this.OneCoin > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("$1 x {0}", this.OneCoin.ToString()));
                }
                if (this.TwentyFiveCoin > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("25c x {0}", this.TwentyFiveCoin.ToString()));
                }
                if (this.TenCoin > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("10c x {0}", this.TenCoin.ToString()));
                }
                if (this.FiveCoin > 0)
                {
                    writer.AppendLineFeed();
                    writer.AppendLineFeed();
                    writer.AppendAlignment(AlignmentPosition.Right);
                    writer.Append(string.Format("5c x {0}", this.FiveCoin.ToString()));
                }
                // The computed total closes the section, right-aligned like the counts.
                writer.AppendLineFeed();
                writer.AppendLineFeed();
                writer.AppendAlignment(AlignmentPosition.Right);
                writer.Append(string.Format("Total: ${0}", bankTotal.ToString("N2")));
                writer.AppendLineFeed(); 
            }
            // Closing block: a separator, blank space, a rule to sign on with SIGNATURE under it,
            // then another separator.
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Center);
            writer.Append("--------------------    --------------------");
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.Append("____________________________________________");
            writer.AppendLineFeed();
            writer.Append(string.Format("SIGNATURE"));
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.Append("--------------------    --------------------");
            writer.AppendLineFeed();
            writer.AppendLineFeed();
            writer.AppendAlignment(AlignmentPosition.Center);
            writer.AppendFontStyle(FontStyleType.B);
            // CashoutDate is a string parsed with DateTime.Parse under the current culture. An
            // unreadable value throws FormatException and stops the receipt before the cut; null
            // or empty just skips the line. Both dates use a 12-hour clock with AM/PM.
            if (!string.IsNullOrEmpty(this.CashoutDate))
            {
                writer.Append("Cashout Date: " + System.DateTime.Parse(this.CashoutDate).ToString("ddd MMM dd yyyy hh:mm tt"));
                writer.AppendLineFeed();
            }
            // Uses the device's local time at the moment BuildCommand runs, so every reprint shows
            // a new printing time.
            writer.Append("Printing Date: " + System.DateTime.Now.ToString("ddd MMM dd yyyy hh:mm tt"));
            writer.AppendLineFeed();
            // The cut and peripheral commands come last, right before EndDocument, so the cut
            // follows all printed text.
            writer.AppendCutPaper();
            writer.AppendPeripheral();
            writer.EndDocument();
        }

        /// <summary>
        /// Pads each line to a fixed width by replacing its first tab with enough spaces to make
        /// the line totalColumns characters long. For example, "Tips:\t$5.00" at 20 columns has 5 +
        /// 5 characters, so 10 spaces go in. If the two parts already fill or exceed the width, one
        /// space is kept. Lines without a tab, and any tabs after the first, are left as they are.
        /// </summary>
        private string AlignTabs(string text, int totalColumns)
        {
            var sb = new StringBuilder();
            // Splits on CRLF or LF and keeps empty entries, so blank lines survive. AppendLine
            // adds a newline after every line, including the last, so the result always ends with
            // one.
            var lines = text.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);
            foreach (var line in lines)
            {
                var lineText = line;
                var tabIndex = lineText.IndexOf('\t');
                if (tabIndex >= 0)
                {
                    var leftPart = lineText.Substring(0, tabIndex);
                    var rightPart = lineText.Substring(tabIndex + 1);
                    int gap = totalColumns - leftPart.Length - rightPart.Length;
                    if (gap < 1) gap = 1;
                    lineText = leftPart + new string(' ', gap) + rightPart;
                }
                sb.AppendLine(lineText);
            }
            return sb.ToString();
        }
    }
}
