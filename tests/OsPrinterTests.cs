/*
 * Runs commands that print through the OS printer, collects each print job as a PDF, and checks
 * its text or page size with the pdftotext and pdfinfo tools. xUnit builds a new instance for
 * every test, so each test starts its own service and disposes its test printer afterwards.
 */
using System;
using Xunit;

namespace PrinterService.Tests
{
    public class OsPrinterTests : IDisposable
    {
        private readonly TestPrinter _printer = new TestPrinter();
        private readonly TestService _service = new TestService().Start();

        public void Dispose() => _printer.Dispose();

        private string PrintedText(string command, object data)
        {
            // Exactly one PDF must appear per receipt; -layout keeps columns so that whole lines
            // such as a label and its value match, and - writes the text to stdout.
            var pdfs = TestService.PrintedPdfs(() => Assert.True(_service.Execute(command, data)));
            return TestService.Run("pdftotext", $"-layout {Assert.Single(pdfs)} -");
        }

        [Fact]
        public void StoreCreditShowsCodeValueAndExpiry()
        {
            string text = PrintedText("PRINT STORE CREDIT", new { CompanyName = "Green Leaf", Code = "sc-7781", CurrentValue = 35m, EndDate = new DateTime(2027, 6, 30) });

            // The code is sent lowercase but must print in upper case, and 35 must print as
            // $35.00.
            Assert.Contains("SC-7781", text);
            Assert.Contains("$35.00", text);
            Assert.Contains("Wed Jun 30 2027", text);
        }

        [Fact]
        public void GiftCardShowsOnlyTheLinesItHas()
        {
            string text = PrintedText("PRINT GIFT CARD", new { CompanyName = "Green Leaf", TransactionDescription = "ACTIVATION", ResponseText = "APPROVED", ResponseCode = "00", CardNumber = "6036-4412", RemainingBalance = "$50.00" });

            // Response text and code are joined with a dash; fields left out of the request must
            // leave no label behind.
            Assert.Contains("APPROVED - 00", text);
            Assert.Contains("Card #: 6036-4412", text);
            Assert.Contains("Current Balance: $50.00", text);
            Assert.DoesNotContain("Card Description", text);
            Assert.DoesNotContain("Transaction Amount", text);
            Assert.DoesNotContain("Batch #", text);
        }

        [Fact]
        public void PaystoneGiftCardShowsCardAmountAndBalance()
        {
            string text = PrintedText("PRINT PAYSTONE GIFT CARD", new { CompanyName = "Green Leaf", CardNumber = "7000-0091", Amount = 12.5m, AvailableDollars = "$37.50" });

            Assert.Contains("Gift Card Number: 7000-0091", text);
            Assert.Contains("Transaction Amount: 12.5", text);
            Assert.Contains("Available Balance: $37.50", text);
            Assert.DoesNotContain("Invoice Number", text);
        }

        [Fact]
        public void LabelsAndBarcodesPrintOnePageAnItem()
        {
            // Two label items must yield two separate print jobs.
            var labels = TestService.PrintedPdfs(() => Assert.True(_service.Execute("PRINT LABEL", new[] { new { ProductName = "Blue Dream", Price = 12.75m }, new { ProductName = "Pre-roll", Price = 6.5m } })), 2);
            var barcodes = TestService.PrintedPdfs(() => Assert.True(_service.Execute("PRINT BARCODE", new[] { new { Value = "BD35-0001", ProductName = "Blue Dream" } })));

            Assert.Equal(2, labels.Count);
            // 225 x 125 hundredths of an inch at 72 points an inch gives 162 x 90, the single
            // label page LabelPrinterHelper sets.
            Assert.Contains("Page size:       162 x 90 pts", TestService.Run("pdfinfo", Assert.Single(barcodes)));
            // An empty array still succeeds but prints nothing.
            Assert.Empty(TestService.PrintedPdfs(() => Assert.True(_service.Execute("PRINT LABEL", new object[0])), 0));
            // A single object instead of an array is refused.
            Assert.False(_service.Execute("PRINT BARCODE", new { Value = "BD35-0001" }));
        }
    }
}
