/*
 * Checks the text and command bytes that receipt objects produce. A card receipt, an invoice, a
 * cash-out count and an express-checkout order are each built, then written through BuildCommand,
 * and the test asserts what the output contains. Text captures readable text, so most checks are
 * substring matches. The invoice test also writes through CommandWriter and inspects the raw
 * ESC/POS bytes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using PrinterService.Infrastructure;
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;
using TeltaTia.Infrastructure;
using Xunit;
using ZenviVio.Core.Demo.DTO;

namespace PrinterService.Tests
{
    public class ReceiptRuleTests
    {
        /// <summary>
        /// Runs BuildCommand against a TextWriter and returns the text it collected in its internal
        /// _sb buffer, so tests can check the printed wording without decoding printer bytes.
        /// </summary>
        private static string Text(IReciepts receipt)
        {
            var writer = new TextWriter(StarIoExt.CreateCommandBuilder(Emulation.EscPos));
            receipt.BuildCommand(writer);
            return writer._sb.ToString();
        }

        /// <summary>
        /// Each row gives a line that must appear and a line that must not. Merchant copies with
        /// PIN verification ("P") carry "VERIFIED BY PIN", and holder copies carry the
        /// customer-copy banner instead. Response codes 990, 051 and 991 select decline wording,
        /// and French receipts use French approval text.
        /// </summary>
        [Theory]
        [InlineData("English", "Merchant", "001", "P", "VERIFIED BY PIN", "*** CUSTOMER COPY ***")]
        [InlineData("English", "Holder", "001", "P", "*** CUSTOMER COPY ***", "VERIFIED BY PIN")]
        [InlineData("English", "Merchant", "990", "", "DECLINED BY CARD - 990", "APPROVED")]
        [InlineData("English", "Merchant", "051", "", "TRANSACTION NOT APPROVED", "DECLINED")]
        [InlineData("French", "Holder", "001", "", "APPROUVEE - MERCI", "TRANSACTION RECORD")]
        [InlineData("French", "Holder", "991", "", "OPERATION NON COMPLETEE", "APPROUVEE")]
        [InlineData("English", "Merchant", "001", "S", "CARDHOLDER WILL PAY CARD ISSUER", "VERIFIED BY PIN")]
        public void CardReceiptTextFollowsResponseLanguageAndCardholderVerification(string language, string type, string responseCode, string cvm, string shown, string notShown)
        {
            // Card and account type follow the verification code: "S" gets Visa and CREDIT, so the
            // row expecting the card-issuer payment line describes a credit card, and every other
            // row uses Debit and CHEQUING.
            string text = Text(new CardInvoiceDTO { LanguageCode = language, Type = type, ResponseCode = responseCode, CvmIndicator = cvm, CardType = cvm == "S" ? "Visa" : "Debit", AccountType = cvm == "S" ? "CREDIT" : "CHEQUING", TranscationType = "00", Amount = "28.56", TranscationDate = "2026-12-10" });

            Assert.Contains(shown, text);
            Assert.DoesNotContain(notShown, text);
        }

        [Fact]
        public void InvoiceGroupsProductsMarksVoidedAndRefundedLinesAndPrintsEachCopy()
        {
            // The two Blue Dream lines share SKU BD35, so they are expected to merge into one
            // line. Gummies is voided and Vape is refunded, and each copy should be printed, so
            // two copies should give two cuts.
            var invoice = new InvoiceDTO(new ApplicationSettings(new ServiceSettings()))
            {
                NumberOfCopies = 2,
                IsCompleted = true,
                Cash = 30,
                Discounts = new List<InvoiceDiscountDTO> { new InvoiceDiscountDTO { Text = "Loyalty", Value = 2 } },
                TaxRates = new List<InvoiceTaxRateDTO>(),
                Products = new List<InvoiceProductDTO>
                {
                    new InvoiceProductDTO { ProductName = "Blue Dream", SKU = "BD35", Quantity = 1, PricePerUnit = 12.75m, Price = 12.75m },
                    new InvoiceProductDTO { ProductName = "Blue Dream", SKU = "BD35", Quantity = 1, PricePerUnit = 12.75m, Price = 12.75m },
                    new InvoiceProductDTO { ProductName = "Gummies", SKU = "GM10", Quantity = 1, PricePerUnit = 5m, Price = 5m, IsVoided = true },
                    new InvoiceProductDTO { ProductName = "Vape", SKU = "VP01", Quantity = 1, PricePerUnit = 30m, Price = 30m, IsRefunded = true }
                }
            };
            string text = Text(invoice);

            // 1 + 1 units at $12.75 give the grouped quantity line and 2 × 12.75 = $25.50 as the
            // line total.
            Assert.Contains("2 x $12.75 each", text);
            Assert.Contains("$25.50", text);
            Assert.Contains("## Gummies ##", text);
            Assert.Contains("VOIDED", text);
            Assert.Contains("**REFUNDED**", text);
            Assert.Contains("Loyalty: - ", text);

            // A second build through CommandWriter yields the raw byte stream, since the text
            // writer does not keep control codes.
            var commands = StarIoExt.CreateCommandBuilder(Emulation.EscPos);
            invoice.BuildCommand(new CommandWriter(commands));
            // Each byte is mapped to the char of the same value, so ESC/POS control sequences can
            // be matched as strings.
            string bytes = new string(commands.Commands.Select(b => (char)b).ToArray());
            // GS V is the ESC/POS paper-cut command. With NumberOfCopies = 2, exactly two cuts are
            // expected.
            Assert.Equal(2, Regex.Matches(bytes, "\u001DVB").Count);
            // The stream must end with ESC p, the ESC/POS cash-drawer pulse, together with its
            // three parameter bytes.
            Assert.EndsWith("\u001Bp\0\u0019\u00FA", bytes);
            // Once a refund is set, the build is repeated, and no ESC p may appear in the final
            // five bytes, so the drawer is not opened.
            invoice.Refund = 5;
            commands = StarIoExt.CreateCommandBuilder(Emulation.EscPos);
            invoice.BuildCommand(new CommandWriter(commands));
            Assert.DoesNotContain((byte)0x70, commands.Commands.Skip(commands.Commands.Length - 5));
        }

        [Fact]
        public void CashOutCountsBillsAndCoins()
        {
            // 5 × $20 = $100.00, 3 × 25c = $0.75 and 1 × 5c = $0.05, for a total of $100.80. The
            // hundred-dollar bill count is zero, so its line must be left out.
            string text = Text(new CashOutDTO(new ApplicationSettings(new ServiceSettings())) { TwentyBill = 5, TwentyFiveCoin = 3, FiveCoin = 1, CashDrops = new List<CashDropSimpleDTO>() });

            Assert.Contains("$20 x 5\n", text);
            Assert.Contains("25c x 3\n", text);
            Assert.DoesNotContain("$100 x", text);
            Assert.Contains("Total: $100.80", text);
        }

        [Theory]
        [InlineData(null, false, false, "[CurbSide PickUp]")]
        [InlineData(null, false, true, "[DriveThrough PickUp]")]
        [InlineData(null, false, false, "[Store PickUp]")]
        [InlineData("12 Main St", true, false, "[Shipping]")]
        [InlineData("12 Main St", false, false, "[Delivery]")]
        public void ExpressCheckoutSaysHowTheOrderLeaves(string address, bool forShipping, bool driveThrough, string shown)
        {
            // CurbSidePickUp is true only in the curbside row. The curbside and store rows differ
            // in nothing else, so that flag alone decides between them.
            string text = Text(new ExpressCheckoutDTO
            {
                Address = address,
                ForShipping = forShipping,
                DriveThroughPickUp = driveThrough,
                CurbSidePickUp = shown == "[CurbSide PickUp]",
                PreferredDeliveryTime = 14.5m,
                City = "Victoria",
                Products = new List<ExpressCheckoutProductDTO>()
            });

            Assert.Contains(shown, text);
            // 14.5 hours is 02:30 PM. The time and address lines may appear only for delivery.
            // Shipping also has an address but must not print it this way.
            Assert.Equal(shown == "[Delivery]", text.Contains("Preferred Delivery Time: 02:30 PM"));
            Assert.Equal(shown == "[Delivery]", text.Contains("Address: 12 Main St"));
        }
    }
}
