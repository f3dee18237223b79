/*
 * Sends each receipt-printer command through a running service and checks the text or bytes that
 * reach the test printer, or the text returned for requests that only ask for a receipt. Each test
 * starts its own service, some with altered settings. Every test sleeps 300 ms before reading the
 * printer's Text, since output is checked after Execute returns.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using StarMicronics.StarIOExtension;
using Xunit;

namespace PrinterService.Tests
{
    public class ReceiptPrinterTests : IDisposable
    {
        /// <summary>
        /// Shared receipt payloads, sent as the request Data; each holds the fields its command is
        /// expected to print.
        /// </summary>
        internal static readonly object Invoice = new
        {
            CompanyName = "Green Leaf",
            NumberOfCopies = 1,
            OrderId = 1042,
            IsCompleted = true,
            Cash = 30m,
            Total = 28.56m,
            Products = new[] { new { ProductName = "Blue Dream 3.5g", SKU = "BD35", Quantity = 1, PricePerUnit = 12.75m, Price = 12.75m } },
            Discounts = new object[0],
            TaxRates = new[] { new { Name = "GST", Value = 1.28m } }
        };
        internal static readonly object CashDrop = new { CompanyName = "Green Leaf", EmployeeName = "Ana Lopez", Register = "Till 1", Amount = 200, Note = "Mid-shift drop" };
        internal static readonly object CashOut = new { CompanyName = "Green Leaf", EmployeeName = "Ana Lopez", CashSale = 420m, CashTransactionCount = 12, CashDrops = new[] { new { Amount = 200m, TimeText = "14:05" } } };
        /// <summary>
        /// Names are spelled as the receiving DTO spells them, including TranscationType, because
        /// filling matches properties by name.
        /// </summary>
        internal static readonly object CardInvoice = new { AddressOne = "Green Leaf", CardType = "Debit", AccountType = "CHEQUING", Amount = "28.56", TranscationType = "00", TranscationDate = "2026-12-10", ISO = "00", ResponseCode = "001", Type = "Holder" };
        internal static readonly object ExpressCheckout = new { OrderType = "Online Order", OnlineOrderCode = 5521, CustomerName = "Sam Lee", Paid = true, Products = new[] { new { ProductName = "Pre-roll 1g", Quantity = 2, Location = "Shelf B" } } };

        private readonly TestPrinter _printer = new TestPrinter();

        public void Dispose() => _printer.Dispose();

        /// <summary>
        /// Each row pairs a command and its payload with text that must appear in the printed
        /// output.
        /// </summary>
        public static TheoryData<string, object, string> Receipts => new TheoryData<string, object, string>
        {
            { "PRINT INVOICE", Invoice, "Order # 1042" },
            { "PRINT CASH DROP", CashDrop, "Note: Mid-shift drop" },
            { "PRINT CASH OUT", CashOut, "Cash Drop on 14:05 : \t -$200.00" },
            { "PRINT CARD INVOICE", CardInvoice, "00/001    APPROVED - THANK YOU" },
            { "PRINT EXPRESS CHECKOUT", ExpressCheckout, "Pre-roll 1g x 2" }
        };

        [Theory]
        [MemberData(nameof(Receipts))]
        public void ReceiptsReachThePrinterTwiceInARow(string command, object receipt, string text)
        {
            var service = new TestService().Start();

            Assert.True(service.Execute(command, receipt));
            // The second print covers PrinterHelper's reconnect after the generic connection
            // disposed its printer on the first.
            Assert.True(service.Execute(command, receipt));

            Thread.Sleep(300);
            string printed = _printer.Text;
            int first = printed.IndexOf(text);
            Assert.True(first >= 0, printed);
            // The text must occur again after its first position, showing that both copies
            // arrived.
            Assert.True(printed.IndexOf(text, first + 1) > first);
        }

        [Fact]
        public void OpenDrawerKicksTheDrawer()
        {
            var service = new TestService().Start();

            // No payload is sent, since OPEN DRAWER never reads Data.
            Assert.True(service.Execute("OPEN DRAWER"));

            Thread.Sleep(300);
            // The drawer pulse bytes must appear in the printer's output.
            Assert.Contains("\u001Bp\0\u0019", _printer.Text);
        }

        [Fact]
        public void DrawerAndConnectionAreCheckedWhileThePrinterAnswers()
        {
            var service = new TestService().Start();

            Assert.True(service.Execute("CHECK DRAWER"));
            Assert.True(service.Execute("TEST CONNECTION"));
            // With the test printer gone, the next connection check must fail.
            _printer.Dispose();
            Assert.False(service.Execute("TEST CONNECTION"));
        }

        [Fact]
        public void ReceiptAsTextIsAnsweredAndNotPrinted()
        {
            var service = new TestService().Start();
            // Clears earlier output so the final check only sees prints from this test.
            _printer.Clear();

            // The nested request goes in as Data, the shape ReceiptText parses.
            string glob = service.Post(TestService.Request("GET GLOBAL", new { Command = "PRINT CASH DROP", Data = CashDrop })).Content.ReadAsStringAsync().Result;
            string pic = service.Post(TestService.Request("GET PIC", new { Command = "PRINT CASH DROP", Data = CashDrop })).Content.ReadAsStringAsync().Result;

            // The heading must sit alone on its line after 15 spaces.
            Assert.Contains("\n               CASH DROP\n", glob);
            // Both commands must return identical text.
            Assert.Equal(glob, pic);
            // 150 products give a long receipt; its order number must still be in the returned
            // text.
            var products = Enumerable.Range(1, 150).Select(i => new { ProductName = "Product " + i, SKU = "S" + i, Quantity = 1, Price = 1m }).ToArray();
            string invoice = service.Post(TestService.Request("GET GLOBAL", new { Command = "PRINT INVOICE", Data = new { NumberOfCopies = 1, OrderId = 1042, Products = products, Discounts = new object[0], TaxRates = new object[0] } })).Content.ReadAsStringAsync().Result;
            Assert.Contains("Order # 1042", invoice);
            Thread.Sleep(300);
            // Text requests must not reach the printer.
            Assert.DoesNotContain("CASH DROP", _printer.Text);
        }

        [Theory]
        [InlineData(Emulation.StarPRNT, "Note: Mid-shift drop")]
        [InlineData(Emulation.StarGraphic, "\u001Dv0")]
        public void StarPrintersPrintThroughTheStarPort(Emulation vendor, string printed)
        {
            // Only the emulation changes, so both Star vendors use the Star connection.
            var service = new TestService(settings => settings.Vendor = vendor).Start();

            Assert.True(service.Execute("PRINT CASH DROP", CashDrop));
            Assert.True(service.Execute("CHECK DRAWER"));
            Assert.True(service.Execute("TEST CONNECTION"));

            Thread.Sleep(300);
            Assert.Contains(printed, _printer.Text);
        }

        [Fact]
        public void LogoIsDownloadedAtStartAndPrintedOnInvoicesAndCashOuts()
        {
            // A 60 x 30 JPEG in the temp folder serves as the logo source.
            string picture = Path.Combine(Path.GetTempPath(), "printer-service-logo.jpg");
            using (var logo = new Bitmap(60, 30))
            {
                logo.Save(picture, ImageFormat.Jpeg);
            }
            // Deleting the logo first means that its presence after Start shows it was downloaded
            // again.
            File.Delete("/Pictures/logo.jpg");
            // The logo URL is a file URI, which the download reads like any other address.
            var service = new TestService(settings => settings.PictureURL = new Uri(picture).AbsoluteUri).Start();

            Assert.True(File.Exists("/Pictures/logo.jpg"));
            Assert.True(service.Execute("PRINT INVOICE", Invoice));
            Thread.Sleep(300);
            Assert.Contains("\u001B@\u001Ba\u0001\u001Dv0", _printer.Text);
            // Cleared so the cash out check cannot match invoice output.
            _printer.Clear();
            Assert.True(service.Execute("PRINT CASH OUT", CashOut));
            Thread.Sleep(300);
            // The cash out only needs the shorter sequence somewhere in its output.
            Assert.Contains("\u001Dv0", _printer.Text);
        }

        [Fact]
        public void ReceiptsMissingWhatTheyNeedAreRefused()
        {
            var service = new TestService().Start();

            // Payloads lacking fields those receipts need must make Execute return false.
            Assert.False(service.Execute("PRINT INVOICE", new { NumberOfCopies = 1, Products = new object[0] }));
            Assert.False(service.Execute("PRINT CARD INVOICE", new { CardType = "Debit", Amount = "1.00" }));
            // The service must still answer after the refusals.
            Assert.True(service.Execute("TEST CONNECTION"));
        }
    }
}
