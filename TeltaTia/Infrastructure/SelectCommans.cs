/*
 * Dispatches a request by its Command text. Receipt commands fill the matching DTO from the
 * request's Data JSON and have it write through the given IReceiptWriter. OPEN DRAWER writes only
 * a peripheral pulse. The store credit and gift card commands print through ThermalPrinterHelper
 * on an OS print document instead. ReceiptText reuses the same dispatch with a TextWriter and
 * returns the collected text.
 */
using System.Drawing.Printing;
using Newtonsoft.Json;
using PrinterService.Helpers;
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;
using ZenviVio.Core.Demo.DTO;
using TextWriter = PrinterService.Infrastructure.TextWriter;

namespace TeltaTia.Infrastructure
{
    public class SelectCommans : ISelectCommands
    {
        private readonly IApplicationSettings _applicationSettings;

        public SelectCommans(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        public void Commands(IReceiptWriter writer, RequestDTO request)
        {
            // Matching is exact and case-sensitive; any other command falls through with nothing
            // written.
            switch (request.Command)
            {
                case "PRINT INVOICE":
                    Fill(new InvoiceDTO(_applicationSettings), request).BuildCommand(writer);
                    break;
                case "PRINT CASH DROP":
                    Fill(new CashDropDTO(), request).BuildCommand(writer);
                    break;
                case "PRINT CASH OUT":
                    Fill(new CashOutDTO(_applicationSettings), request).BuildCommand(writer);
                    break;
                case "PRINT CARD INVOICE":
                    Fill(new CardInvoiceDTO(), request).BuildCommand(writer);
                    break;
                case "PRINT EXPRESS CHECKOUT":
                    Fill(new ExpressCheckoutDTO(), request).BuildCommand(writer);
                    break;
                case "OPEN DRAWER":
                    // No DTO is filled, so Data is never read for this command.
                    writer.BeginDocument();
                    writer.AppendPeripheral();
                    writer.EndDocument();
                    break;
                case "PRINT STORE CREDIT":
                    // The writer is not used here; each request gets a fresh OS print document.
                    new ThermalPrinterHelper(Fill(new StoreCreditDTO(), request), ReceiptDocument(), _applicationSettings).PrintStoreCreditStar();
                    break;
                case "PRINT GIFT CARD":
                    new ThermalPrinterHelper(Fill(new GiftCardDTO(), request), ReceiptDocument(), _applicationSettings).PrintGiftCardStar();
                    break;
                case "PRINT PAYSTONE GIFT CARD":
                    new ThermalPrinterHelper(Fill(new PaystoneGiftCardDTO(), request), ReceiptDocument(), _applicationSettings).PrintPaystoneGiftCardStar();
                    break;
            }
        }

        /// <summary>
        /// The receipt laid out as text, for a request whose Data is itself a receipt request.
        /// </summary>
        public string ReceiptText(RequestDTO request)
        {
            // Data's string form must be the nested request's JSON, for example a Command of PRINT
            // CASH DROP with its own Data.
            var receipt = JsonConvert.DeserializeObject<RequestDTO>(request.Data.ToString());
            // The command builder comes from the configured emulation; only the text gathered in
            // _sb is returned.
            var writer = new TextWriter(StarIoExt.CreateCommandBuilder(_applicationSettings.Vendor));
            Commands(writer, receipt);
            return writer._sb.ToString();
        }

        /// <summary>
        /// A document for the OS receipt printer: a paper of height 0, as ThermalPrinterHelper sets it, means the printer's own paper.
        /// </summary>
        private static PrintDocument ReceiptDocument()
        {
            var printDocument = new PrintDocument();
            printDocument.BeginPrint += (sender, e) =>
            {
                // Deferred to BeginPrint so it sees the page size set after this method returns
                // and the printer chosen by then.
                if (printDocument.DefaultPageSettings.PaperSize.Height == 0)
                {
                    printDocument.DefaultPageSettings.PaperSize = printDocument.PrinterSettings.DefaultPageSettings.PaperSize;
                }
            };
            return printDocument;
        }

        private static T Fill<T>(T dto, RequestDTO request)
        {
            // Only properties present in Data are overwritten, so constructor defaults survive,
            // and unknown keys are ignored; null Data throws at ToString.
            JsonConvert.PopulateObject(request.Data.ToString(), dto);
            return dto;
        }
    }
}
