/*
 * Renders point-of-sale slips through System.Drawing.Printing: sales invoices, card payment
 * records, express-checkout pick tickets, store credits, cash drops, cash-out reports and two
 * kinds of gift-card receipts. Each payload goes to its own constructor together with a
 * PrintDocument and the application settings. A matching Print...Star method then sets a 275-wide
 * custom paper size with zero margins, names the thermal printer from settings, attaches one page
 * handler and calls Print once per copy. Every page handler draws from top to bottom, moving a
 * Rectangle's Y coordinate down after each line. The header and body helpers take that rectangle
 * by ref, so each helper continues where the previous one stopped. Separate static ESC/POS printer
 * fields and an emitter back the drawer-opening and status-monitoring path, which writes raw
 * commands instead of drawing.
 */
using ESCPOS_NET;
using ESCPOS_NET.Emitters;
using ESC_POS_USB_NET.Printer;
using Newtonsoft.Json;
using System;
using System.Drawing;
using System.Drawing.Printing;
using System.IO.Ports;
using System.Linq;
using ZenviVio.Core.Demo.DTO;
using TeltaTia.Core.Abstractions;

namespace PrinterService.Helpers
{
    /// <summary>
    /// Holds one payload and the PrintDocument it prints to. The constructor used to build an
    /// instance decides which kind of slip it can print, and the Print...Star method called must
    /// match that payload. With a mismatch, some page handlers draw nothing (invoice, card,
    /// express, store credit) and the others throw on the null payload.
    /// </summary>
    public class ThermalPrinterHelper : IDisposable
    {
        #region Print initializations
        /// <summary>
        /// Supplied by the caller and reconfigured by each Print...Star method: zero margins, the
        /// custom paper size and the printer name from settings are written onto it before Print is
        /// called.
        /// </summary>
        private PrintDocument _printDocument;
        /// <summary>
        /// Only one of these payload fields is set per instance, by the matching constructor. The
        /// invoice, card, express-checkout and store-credit handlers check their field for null and
        /// draw nothing without it. The cash drop, cash out and both gift card handlers dereference
        /// their field directly.
        /// </summary>
        private InvoiceDTO _invoice;
        private ExpressCheckoutDTO _expressCheckout;
        private CashDropDTO _cashDrop;
        private CashOutDTO _cashOut;
        private StoreCreditDTO _storeCredit;
        private CardInvoiceDTO _cardInvoice;

        private GiftCardDTO _giftCardDTO;
        private PaystoneGiftCardDTO _paystoneGiftCardDTO;

        /// <summary>
        /// Static, so one ESC/POS printer, one USB printer and one emitter are shared by every
        /// instance in the process. The PrintDocument-only constructor replaces the emitter and
        /// clears both printer references for all instances at once.
        /// </summary>
        private static BasePrinter _printer;
        private static Printer _printerUSB;
        private static ICommandEmitter _emitter;

        /// <summary>
        /// Counts pages drawn by the cash drop and cash out handlers on this instance. It starts at
        /// 0 and is incremented before drawing, so the first cash drop page reads COPY 1.
        /// </summary>
        private int _copies;

        /// <summary>
        /// Read for the printer name and for the logo settings. Only the constructors that take
        /// settings assign it. An instance built with the PrintDocument-only constructor has it
        /// null, so PrintPictureStar or any Print...Star method throws a NullReferenceException on
        /// that instance.
        /// </summary>
        private readonly IApplicationSettings _applicationSettings;



        /// <summary>
        /// Raw ESC/POS path: installs a fresh EPSON emitter and resets both shared printer
        /// references to null, which affects every other instance as well. It stores the document
        /// but no settings.
        /// </summary>
        public ThermalPrinterHelper(PrintDocument printDocument)
        {
            _emitter = new EPSON();
            _printerUSB = null;
            _printer = null;
            _printDocument = printDocument;
        }

        /// <summary>
        /// Each payload constructor stores its DTO, the target document and the settings, and
        /// leaves every other payload field null. None of them touches the static printer fields or
        /// the emitter.
        /// </summary>
        public ThermalPrinterHelper(InvoiceDTO invoice, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _invoice = invoice;
            _printDocument = printDocument;
        }
        public ThermalPrinterHelper(CashDropDTO cashDrop, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _cashDrop = cashDrop;
            _printDocument = printDocument;
        }

        public ThermalPrinterHelper(CashOutDTO cashOut, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _cashOut = cashOut;
            _printDocument = printDocument;
        }

        public ThermalPrinterHelper(StoreCreditDTO storeCredit, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _storeCredit = storeCredit;
            _printDocument = printDocument;
        }

        public ThermalPrinterHelper(CardInvoiceDTO cardInvoice, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _cardInvoice = cardInvoice;
            _printDocument = printDocument;
        }

        public ThermalPrinterHelper(ExpressCheckoutDTO expressCheckout, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _expressCheckout = expressCheckout;
            _printDocument = printDocument;
        }

        public ThermalPrinterHelper(GiftCardDTO giftCardDTO, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _giftCardDTO = giftCardDTO;
            _printDocument = printDocument;
        }

        public ThermalPrinterHelper(PaystoneGiftCardDTO paystoneGiftCardDTO, PrintDocument printDocument, IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
            _paystoneGiftCardDTO = paystoneGiftCardDTO;
            _printDocument = printDocument;
        }
        /// <summary>
        /// Settings only, with no document and no payload. Every Print...Star method would throw on
        /// the null document here; OpenDrawer and PrintPictureStar (given a caller's Graphics and
        /// layout) have what they need.
        /// </summary>
        public ThermalPrinterHelper(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        #endregion

        #region Print Statements
        /// <summary>
        /// Draws the store logo centred at the top of the current layout. It then pushes layout.Y
        /// down by the drawn height, so the caller's following text starts below the image.
        /// </summary>
        public void PrintPictureStar(ref Graphics graphics, ref Rectangle layout, ref int positionY)
        {
            // The whole logo step is skipped when PictureURL is null or empty. Otherwise the image
            // is loaded from the file at LogoPath, and a missing or unreadable file makes
            // Image.FromFile throw out of the page handler.
            if (!string.IsNullOrEmpty(_applicationSettings.PictureURL))
            {
                Image image = Image.FromFile(_applicationSettings.LogoPath);

                // A padding of 50 on each side leaves a 175-wide box inside the 275-wide layout
                // that every caller passes.
                int padding = 50;

                float imageAspectRatio = (float)image.Width / image.Height;

               

                float scaleFactor = 0.8f;
                int imageWidth = (int)(image.Width * scaleFactor);
                int imageHeight = (int)(image.Height * scaleFactor);

                // Wider than tall: the width is fixed to the padded box and the height follows the
                // ratio. For example, a 400x200 logo has ratio 2, width 275 - 100 = 175 and height
                // 87.
                if (imageAspectRatio > 1)
                {
                    imageWidth = layout.Width - (2 * padding); 
                    imageHeight = (int)(imageWidth / imageAspectRatio);
                }
                else
                {
                    // Square or taller: the padded size is applied to the height instead. For
                    // example, 200x400 gives ratio 0.5, height 175 and width 87, and a square logo
                    // comes out 175x175.
                    imageHeight = layout.Width - (2 * padding);
                    imageWidth = (int)(imageHeight * imageAspectRatio);
                }

                // Centres the image horizontally inside the layout. With X = 10 and width 175, the
                // image starts at 10 + (275 - 175) / 2 = 60, and its top sits on the current
                // layout.Y.
                int imageX = layout.X + (layout.Width - imageWidth) / 2;
                int imageY = layout.Y;

                Rectangle imageRectangle = new Rectangle(imageX, imageY, imageWidth, imageHeight);

                graphics.DrawImage(image, imageRectangle);
                // The image is released right after drawing, so the logo file is not held open
                // between pages or copies.
                image.Dispose();

                // Advances only by the image height; any callers that want a gap before their next
                // line add it themselves.
                layout.Y += imageRectangle.Height;
            }
        }

        /// <summary>
        /// Prints the cash drop slip: configures the shared document, hooks PrintCashDropPage and
        /// starts one print job per copy. Each job raises PrintPage once, because the handler never
        /// sets HasMorePages.
        /// </summary>
        public void printCashDropStar(int copies = 1)
        {
             
            // PaperSize dimensions are in hundredths of an inch, so 275 is 2.75 inches wide. The
            // height is 0, and RawKind is set to Custom right after so the size is marked as
            // custom rather than a named paper kind.
            PaperSize customPaperSize = new PaperSize("TechPOS Custom Cash Drop", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;

            // The printer is picked by name from settings on every call. With a name that matches
            // no installed printer, Print raises an InvalidPrinterException rather than using the
            // default printer.
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
            // The handler reads _cashDrop without a null check, so this instance must have been
            // built with the CashDropDTO constructor.
            _printDocument.PrintPage += new PrintPageEventHandler(PrintCashDropPage);

            // Each iteration is a separate print job, and the handler's _copies counter numbers
            // them. On a fresh instance, copies = 3 prints three slips labelled COPY 1, COPY 2 and
            // COPY 3; copies of 0 or less prints nothing.
            for (int i = 0; i < copies; i++)
            {
                _printDocument.Print();
            }
        }


        /// <summary>
        /// Sends the cash drawer kick command for pin 2 through whichever static ESC/POS printer is
        /// set. It does nothing when both are null, and both fire if both are set.
        /// </summary>
        public void OpenDrawer()
        {
            try
            {
                if (_printer != null)
                {
                    // Re-initializes the printer without automatic status back before the drawer
                    // command, so the command follows a fresh Initialize and Enable.
                    Setup(false);
                    _printer?.Write(_emitter.CashDrawerOpenPin2(120, 240));
                }

                if (_printerUSB != null)
                {
                    // The USB printer receives the same command bytes through Append, without the
                    // Setup step used for the other printer.
                    _printerUSB?.Append(_emitter.CashDrawerOpenPin2(120, 240));
                }

            }
            catch (Exception)
            {
                // Any failure reaches the caller unchanged, with its original stack trace.
                throw;
            }
        }

        /// <summary>
        /// Prints the sales invoice with the same document setup as the other slips. It hooks
        /// PrintInvoicePage and starts copies jobs; copies of 0 or less prints nothing.
        /// </summary>
        public void PrintInvoiceStar(int copies = 1)
        {
            try
            {
                 

                PaperSize customPaperSize = new PaperSize("TechPOS Custom Receipt", 275, 0); 

                Margins margins = new Margins(0, 0, 0, 0);

                _printDocument.DefaultPageSettings.Margins = margins;
                customPaperSize.RawKind = (int)PaperKind.Custom;
                _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
                _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
                _printDocument.PrintPage += new PrintPageEventHandler(PrintInvoicePage);
                for (int i = 0; i < copies; i++)
                {
                    _printDocument.Print();
                }
               
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }


        /// <summary>
        /// Prints one express-checkout ticket. Unlike the other slips it has no copies parameter
        /// and always starts exactly one job.
        /// </summary>
        public void PrintExpressCheckoutStar()
        {

            PaperSize customPaperSize = new PaperSize("TechPOS Custom Receipt", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
            _printDocument.PrintPage += new PrintPageEventHandler(PrintExpressCheckoutPage);
            
            _printDocument.Print();
        }

        /// <summary>
        /// Store credit slip. PrintStoreCreditPage draws nothing when _storeCredit is null, so a
        /// mismatched instance yields a blank page rather than an exception.
        /// </summary>
        public void PrintStoreCreditStar(int copies = 1)
        {
            PaperSize customPaperSize = new PaperSize("TechPOS Custom Store Credit Receipt", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
            _printDocument.PrintPage += new PrintPageEventHandler(PrintStoreCreditPage);
            for (int i = 0; i < copies; i++)
            {
                _printDocument.Print();
            }
        }

        /// <summary>
        /// Card payment record. The copy kind comes from _cardInvoice.Type inside
        /// PrintCardInvoicePage ('Holder' for the customer copy, anything else for the merchant
        /// copy), not from this method.
        /// </summary>
        public void PrintCardInvoiceMerchantStar(int copies = 1)
        {
            PaperSize customPaperSize = new PaperSize("TechPOS Custom Card Receipt", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
            _printDocument.PrintPage += new PrintPageEventHandler(PrintCardInvoicePage);

            for (int i = 0; i < copies; i++)
            {
                _printDocument.Print();
            }
        }

        /// <summary>
        /// Cash-out report; the only print method here that checks PrinterSettings.IsValid before
        /// printing.
        /// </summary>
        public void PrintCashOutStar(int copies = 1)
        {
             

            PaperSize customPaperSize = new PaperSize("TechPOS Custom CashOut", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;

            // When the named printer is not valid, the method returns quietly: no handler is
            // attached, nothing prints and the caller receives no exception.
            if (_printDocument.PrinterSettings.IsValid)
            {
                _printDocument.PrintPage += new PrintPageEventHandler(PrintCashOutPage);
                for (int i = 0; i < copies; i++)
                {
                    _printDocument.Print();
                }
            }
           
        }

        /// <summary>
        /// Gift card receipt. PrintGiftCardPage dereferences _giftCardDTO without a null check, so
        /// this instance needs the GiftCardDTO constructor.
        /// </summary>
        public void PrintGiftCardStar(int copies = 1)
        {
            PaperSize customPaperSize = new PaperSize("TechPOS Gift Card Receipt", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
            _printDocument.PrintPage += new PrintPageEventHandler(PrintGiftCardPage);
            for (int i = 0; i < copies; i++)
            {
                _printDocument.Print();
            }
        }

        /// <summary>
        /// Paystone gift card receipt. It uses the same paper name and setup as PrintGiftCardStar
        /// but hooks PrintPaystoneGiftCardPage, which needs the PaystoneGiftCardDTO constructor.
        /// </summary>
        public void PrintPaystoneGiftCardStar(int copies = 1)
        {
            PaperSize customPaperSize = new PaperSize("TechPOS Gift Card Receipt", 275, 0);

            Margins margins = new Margins(0, 0, 0, 0);

            _printDocument.DefaultPageSettings.Margins = margins;
            customPaperSize.RawKind = (int)PaperKind.Custom;
            _printDocument.DefaultPageSettings.PaperSize = customPaperSize;
            _printDocument.PrinterSettings.PrinterName = _applicationSettings.ThermalPrinter;
            _printDocument.PrintPage += new PrintPageEventHandler(PrintPaystoneGiftCardPage);

            for (int i = 0; i < copies; i++)
            {
                _printDocument.Print();
            }
        }

        /// <summary>
        /// Only suppresses finalization. The PrintDocument and the static printers are left as they
        /// are, so the caller still owns and disposes the document it passed in.
        /// </summary>
        public void Dispose()
        {   
            GC.SuppressFinalize(this);
        }
        #endregion

        #region Printer Setup
        /// <summary>
        /// Process-wide, like the printer fields, so the StatusChanged subscription is made at most
        /// once however many instances call Setup.
        /// </summary>
        private static bool _hasEnabledStatusMonitoring = false;

        #region Star
        /// <summary>
        /// Logs status updates from the ESC/POS printer to the console. It writes the online flag
        /// and the whole event serialized as JSON, or a notice when the arguments are not
        /// PrinterStatusEventArgs.
        /// </summary>
        private static void StatusChanged(object sender, EventArgs e)
        {
            var status = e as PrinterStatusEventArgs;

            if (status == null)
            {
                Console.WriteLine("Status was null - unable to read status from printer.");
            }
            else
            {
                Console.WriteLine($"Printer Online Status: {status.IsPrinterOnline}");
                Console.WriteLine(JsonConvert.SerializeObject(status));
            }
        }

        /// <summary>
        /// Prepares the static BasePrinter: subscribes the status handler once, writes the
        /// emitter's Initialize and Enable commands, and optionally asks the printer to report
        /// status automatically. It does nothing when _printer is null.
        /// </summary>
        private static void Setup(bool enableStatusBackMonitoring)
        {
            if (_printer != null)
            {
                if (!_hasEnabledStatusMonitoring) // Don't double-subscribe.
                {
                    _printer.StatusChanged += StatusChanged;
                    _hasEnabledStatusMonitoring = true;
                }

                // These writes need _emitter, which only the PrintDocument-only constructor
                // assigns.
                _printer?.Write(_emitter.Initialize());
                _printer?.Write(_emitter.Enable());

                // Only when requested; OpenDrawer passes false, so automatic status back stays off
                // on that path.
                if (enableStatusBackMonitoring)
                    _printer.Write(_emitter.EnableAutomaticStatusBack());
            }
        }

        #endregion
        #endregion

        #region Print methods

        /// <summary>
        /// Draws the invoice as three stacked sections sharing one layout rectangle, passed by ref
        /// so each section starts where the previous one ended. Nothing is drawn when _invoice is
        /// null.
        /// </summary>
        private void PrintInvoicePage(object sender, PrintPageEventArgs e)
        {
            if (_invoice != null)
            {
                // X 10, Y 20, width 275 and height 0. With zero height, line alignment places each
                // string against the current Y: Near puts its top there, Center centres it on it
                // and Far puts its bottom there.
                Rectangle layout = new Rectangle(10, 20, 275, 0);
                var graphics = e.Graphics;

                // All three sections get a 20-unit line step; the header runs PrintPictureStar
                // first, so the logo sits above everything else.
                GenerateHeader(ref graphics, ref layout, 20);

                GenerateBody(ref graphics, ref layout, 20);

                GenerateFooter(ref graphics, ref layout, 20);
            }
        }

        /// <summary>
        /// Draws the logo, the company block and, for online or queued orders, a framed order code,
        /// all centred. A line is drawn, and layout.Y advanced, only when its value is present.
        /// </summary>
        private void GenerateHeader(ref Graphics graphics, ref Rectangle layout, int positionY)
        {
            try
            {
                Font normalFont = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular);
                Font smallFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);

                SolidBrush brush = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                // The logo moves layout.Y by its height, so the company name starts one line step
                // below the image.
                PrintPictureStar(ref graphics, ref layout, ref positionY);

                if (!string.IsNullOrEmpty(_invoice.CompanyName))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_invoice.CompanyName, smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_invoice.CompanyWebSite))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_invoice.CompanyWebSite, smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_invoice.CompanyAddress))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_invoice.CompanyAddress, smallFont, brush, layout, centerFormat);
                }

                // City, province, postal code and country share one line if any of them is
                // present. Missing parts still leave their separators: a city X with nothing else
                // prints 'X,  , '.
                if (!string.IsNullOrEmpty(_invoice.CompanyCity) ||
                           !string.IsNullOrEmpty(_invoice.CompanyStateProvince) ||
                           !string.IsNullOrEmpty(_invoice.CompanyPostalCode) ||
                           !string.IsNullOrEmpty(_invoice.CompanyCountry))
                {
                    // This line and the phone line step 30 instead of 20, leaving extra space
                    // around them.
                    layout.Y += positionY + 10;
                    graphics.DrawString($"{_invoice.CompanyCity}, {_invoice.CompanyStateProvince} {_invoice.CompanyPostalCode}, {_invoice.CompanyCountry}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_invoice.CompanyPhone))
                {
                    layout.Y += positionY + 10;
                    graphics.DrawString(_invoice.CompanyPhone, smallFont, brush, layout, centerFormat);
                }

                // The order code is framed by two dashed rules, with its caption and the code on
                // separate centred lines, four line steps in total.
                if (!string.IsNullOrEmpty(_invoice.OnlineOrderCode))
                {
                    layout.Y += positionY;
                    graphics.DrawString("----------------------------------", smallFont, brush, layout, centerFormat);
                    layout.Y += positionY;

                    // FulfillmentEnabled true gives 'Queued Order Code :', false gives 'Online
                    // Order Code :'.
                    string codeText = _invoice.FulfillmentEnabled ? "Queued Order" : "Online Order";

                    graphics.DrawString($"{codeText} Code : ", smallFont, brush, layout, centerFormat);
                    layout.Y += positionY;
                    graphics.DrawString(_invoice.OnlineOrderCode, smallFont, brush, layout, centerFormat);

                    layout.Y += positionY;
                    graphics.DrawString("----------------------------------", smallFont, brush, layout, centerFormat);
                    
                }
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Draws the staff and patient details, then one block per product between dashed rules.
        /// Each product's vertical advance depends on its name length and on which of SKU, lot and
        /// price variants are present.
        /// </summary>
        private void GenerateBody(ref Graphics graphics, ref Rectangle layout, int positionY)
        {
            try
            {
                Font font = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
                Font mediumFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
                Font smallFont = new Font("Microsoft Sans Serif", 7, FontStyle.Regular);

                SolidBrush brush = new SolidBrush(Color.Black);

                //align at left
                StringFormat leftFormat = new StringFormat();
                leftFormat.Alignment = StringAlignment.Near;
                leftFormat.LineAlignment = StringAlignment.Near;

                // Identity lines are left aligned and each appears only when its field has text;
                // the employee line appears if either name part is set.
                if (!string.IsNullOrEmpty(_invoice.GSTNumber))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"GST#: {_invoice.GSTNumber}", font, brush, layout, leftFormat);
                }

                if (!string.IsNullOrEmpty(_invoice.Register))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Terminal: {_invoice.Register}", font, brush, layout, leftFormat);
                }

                if (!string.IsNullOrEmpty(_invoice.EmployeeFirstName) || !string.IsNullOrEmpty(_invoice.EmployeeLastName))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Employee: {_invoice.EmployeeFirstName} {_invoice.EmployeeLastName}", font, brush, layout, leftFormat);
                }

                //for medical

                if (_invoice.PatientId > 0)
                {
                    // Patient block, only for a positive PatientId. Rewards and visit count are
                    // right aligned, the patient number left aligned. Only the rewards line
                    // advances Y, so the visit count always shares its row with the patient number
                    // line.
                    layout.Y += positionY;

                    if (!_invoice.HideRewards)
                    {
                        if (_invoice.RewardPoint > 0)
                        {
                            graphics.DrawString($"Rewards: {_invoice.RewardPoint}", new Font("Microsoft Sans Serif", 9, FontStyle.Regular), brush, layout, new StringFormat() { Alignment = StringAlignment.Far });
                            layout.Y += positionY;
                        }

                        if (_invoice.VisitCount > 0)
                        {
                            graphics.DrawString($"Visit Count: {_invoice.VisitCount}", new Font("Microsoft Sans Serif", 9, FontStyle.Regular), brush, layout, new StringFormat() { Alignment = StringAlignment.Far });
                        }
                    }

                    // Falls back to 'Patient' when MemberLabel is null or empty; a label 'Member'
                    // yields 'Member #42' and 'Member Name: ...'.
                    string memberLabelText = _invoice.MemberLabel != null && _invoice.MemberLabel != "" ? _invoice.MemberLabel : "Patient";

                    graphics.DrawString($"{memberLabelText} #{_invoice.PatientId}", font, brush, layout, leftFormat);

                    layout.Y += positionY;


                    if (!string.IsNullOrEmpty(_invoice.PatientName))
                    {
                        graphics.DrawString($"{memberLabelText} Name: {_invoice.PatientName}", font, brush, layout, leftFormat);
                        layout.Y += positionY;
                    }

                    // The medical message is drawn at the current Y without advancing; the divider
                    // step that follows supplies its spacing.
                    if (!_invoice.HideMedicalMessage)
                    {
                        graphics.DrawString("For medical use only", font, brush, layout, leftFormat);
                    }
                   


                }

                // Far alignment on both axes puts each string's right edge at the layout's right
                // side and its bottom on the current Y.
                StringFormat rightFormat = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };

                layout.Y += positionY;
                // A left-aligned dash run at Y and a right-aligned run 16 lower, whose bottom sits
                // on that Y, together make the divider across the 275 width.
                graphics.DrawString("----------------------------------", font, brush, layout, leftFormat);
                layout.Y += 16;
                graphics.DrawString("-----------------------------------", font, brush, layout, rightFormat);

                StringFormat rightFormat2 = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };

                // Products is iterated without a null check, so a null list throws here. An empty
                // list prints the two dividers with nothing between them.
                foreach (var item in _invoice.Products)
                {
                    // Each product starts 10 units below where the previous block finished.
                    layout.Y += 10;

                    // Names over 40 characters get a 24-unit step instead of 12, reserving room
                    // for a second line. A 45-character name moves Y by 24, a 30-character one by
                    // 12.
                    int nameLengthLimit = 40;  

                    if (item.IsVoided)
                    {
                        // Voided items keep their name but wrapped in ## markers.
                        graphics.DrawString($"## {item.ProductName} ##", mediumFont, brush, layout, leftFormat);
                    }
                    else
                    {
                        graphics.DrawString($"{item.ProductName}", mediumFont, brush, layout, leftFormat);
                    }

                    if (item.ProductName.Length > nameLengthLimit)
                    {
                        layout.Y += 24; 
                    }
                    else
                    {
                        layout.Y += 12;
                    }

                    // SKU and lot number each add one 7-point line and an 11-unit step when
                    // present.
                    if (!string.IsNullOrEmpty(item.SKU))
                    {
                        graphics.DrawString($"[SKU : {item.SKU}]", smallFont, brush, layout, leftFormat);
                        layout.Y += 11;
                    }
                    


                    if (!string.IsNullOrEmpty(item.LotNumber))
                    {
                        graphics.DrawString($"Lot Number : {item.LotNumber}", smallFont, brush, layout, leftFormat);

                        layout.Y += 11;
                    }
                    // Quantity and unit price; PricePerUnit is interpolated without a format
                    // string, unlike the N2 prices.
                    graphics.DrawString($"{item.Quantity} x ${item.PricePerUnit} each", font, brush, layout, leftFormat);

                    // After this 15-unit step the price is drawn with Far line alignment, so its
                    // bottom lands on the new Y. It reads on the same row as the quantity line, at
                    // the right edge.
                    layout.Y += 15;
                    // Vodied Item
                    if (item.IsVoided)
                    {
                        // Price branches are exclusive, in this order: voided, refunded, item
                        // DiscountText, a non-null ProductDiscountList, then plain price. An item
                        // that is both voided and refunded shows only VOIDED.
                        graphics.DrawString("VOIDED", font, brush, layout, rightFormat2);
                    }
                    else if (item.IsRefunded)
                    {
                        // Refunds show the negated price, e.g. Price 12.5 prints '- $12.50', with
                        // a centred REFUNDED banner 7 units lower.
                        graphics.DrawString($"- ${item.Price.ToString("N2")}", new Font("Microsoft Sans Serif", 9, FontStyle.Regular), brush, layout, rightFormat2);

                        layout.Y += 7;
                        graphics.DrawString($"**REFUNDED**", font, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                    }
                    //Product Level Discounts
                    else if (!String.IsNullOrEmpty(item.DiscountText))
                    {
                       
                        // The struck-through regular price appears only when the invoice opts in
                        // and the non-member price is strictly higher. With 12.00 against 10.00,
                        // it prints 'Regular Price: $12.00' and then 'Member Price: $10.00' 10
                        // units lower.
                        if (_invoice.showOriginalNonMemberPrice && item.OriginalNonMemberPrice > item.Price)
                        {
                            graphics.DrawString($"Regular Price: ${item.OriginalNonMemberPrice.ToString("N2")}", new Font("Microsoft Sans Serif", 8f, FontStyle.Strikeout), brush, layout, rightFormat2);
                            layout.Y += 10;
                            // Province 'BC' labels the price 'Our Price'; every other value, null
                            // included, gets 'Member Price'.
                            graphics.DrawString($"{(_invoice.CompanyStateProvince == "BC" ? "Our Price" : "Member Price")}: ${item.Price.ToString("N2")}", new Font("Microsoft Sans Serif", 8, FontStyle.Regular), brush, layout, rightFormat2);
                        }
                        else
                        {
                            graphics.DrawString($"${item.Price.ToString("N2")}", new Font("Microsoft Sans Serif", 8, FontStyle.Regular), brush, layout, rightFormat2);
                        }

                        // The discount description is centred between the price and the discounted
                        // total. With a discount reason, a 'Discount Type' line and a 5-unit step
                        // come before PriceWithDiscount; without one, the total follows 10 below.
                        layout.Y += 7;
                        graphics.DrawString($"{item.DiscountText}", font, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

                        // The reason is nullable; its ToString text follows 'Discount Type :'.
                        if (item.OrderProductDiscountReason.HasValue)
                        {
                            layout.Y += 10;
                            graphics.DrawString($"Discount Type : {item.OrderProductDiscountReason.ToString()}", font, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

                            layout.Y += 5;
                            graphics.DrawString($"${item.PriceWithDiscount.ToString("N2")}", font, brush, layout, rightFormat2);
                        }
                        else
                        {
                            layout.Y += 10;
                            graphics.DrawString($"${item.PriceWithDiscount.ToString("N2")}", font, brush, layout, rightFormat2);
                        }


                    }
                    else if (item.ProductDiscountList != null)
                    {
                        
                        if (_invoice.showOriginalNonMemberPrice && item.OriginalNonMemberPrice > item.Price)
                        {
                            graphics.DrawString($"Regular Price: ${item.OriginalNonMemberPrice.ToString("N2")}", new Font("Microsoft Sans Serif", 8, FontStyle.Strikeout), brush, layout, rightFormat2);
                            layout.Y += 10;
                            graphics.DrawString($"{(_invoice.CompanyStateProvince == "BC" ? "Our Price" : "Member Price")}: ${item.Price.ToString("N2")}", new Font("Microsoft Sans Serif", 8, FontStyle.Regular), brush, layout, rightFormat2);
                        }
                        else
                        {
                            graphics.DrawString($"${item.Price.ToString("N2")}", new Font("Microsoft Sans Serif", 8, FontStyle.Regular), brush, layout, rightFormat2);
                        }
                        foreach (var discount in item.ProductDiscountList)
                        {
                            layout.Y += 10;
                            graphics.DrawString($"{discount.Text}:    -${discount.Amount.ToString("N2")}", new Font("Microsoft Sans Serif", 7, FontStyle.Regular), brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center });
                        }


                    }
                    else
                    {
                        // Plain price: the same regular/member comparison in 9-point type, or just
                        // the N2 price.
                        if (_invoice.showOriginalNonMemberPrice && item.OriginalNonMemberPrice > item.Price)
                        {
                            graphics.DrawString($"Regular Price: ${item.OriginalNonMemberPrice.ToString("N2")}", new Font("Microsoft Sans Serif", 9, FontStyle.Strikeout), brush, layout, rightFormat2);
                            layout.Y += 10;
                            graphics.DrawString($"{(_invoice.CompanyStateProvince == "BC" ? "Our Price" : "Member Price")}: ${item.Price.ToString("N2")}", font, brush, layout, rightFormat2);
                        }
                        else
                        {
                            graphics.DrawString($"${item.Price.ToString("N2")}", font, brush, layout, rightFormat2);
                        }

                    }
                }

                // Closing divider, using the same two-run pattern as above the product list.
                layout.Y += positionY;
                graphics.DrawString("----------------------------------", font, brush, layout, leftFormat);
                layout.Y += 16;
                graphics.DrawString("-----------------------------------", font, brush, layout, rightFormat);

            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Draws totals, taxes, payments, savings and closing text, right aligned unless noted.
        /// Optional lines appear only for positive or set values, while Total, Paid, Due and Change
        /// always print.
        /// </summary>
        private void GenerateFooter(ref Graphics graphics, ref Rectangle layout, int positionY)
        {
            try
            {
                Font normalFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
                SolidBrush brush = new SolidBrush(Color.Black);


                StringFormat rightFormat = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };

                layout.Y += positionY;
                // SubTotal always prints first. Each invoice-level discount follows as a negative
                // line: Text 'Promo' with Value 5 gives 'Promo: -$5.00'. Discounts must not be
                // null.
                graphics.DrawString($"SubTotal: ${_invoice.SubTotal.ToString("N2")}", normalFont, brush, layout, rightFormat);

                foreach (var discount in _invoice.Discounts)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{discount.Text}: -${discount.Value.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.TotalDiscountsOnProducts > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Total Discount on Products: -${_invoice.TotalDiscountsOnProducts.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.TotalDiscounts > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Total Discount: -${_invoice.TotalDiscounts.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                // The discounted subtotal repeats only when positive and different from SubTotal.
                // SubTotal 100 with 10 off prints 'SubTotal Including Discount: $90.00'; 100 and
                // 100 prints nothing.
                if (_invoice.SubTotalWithDiscount > 0 && _invoice.SubTotalWithDiscount != _invoice.SubTotal)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"SubTotal Including Discount: ${_invoice.SubTotalWithDiscount.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                // One line per tax rate, in list order and named by the rate; TaxRates must not be
                // null.
                foreach (var taxRate in _invoice.TaxRates)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{taxRate.Name}: ${taxRate.Value.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                // The FN tax and full exemption notes are small italic lines, and both can appear
                // on the same invoice.
                if (_invoice.UseFNTax)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"This order has FN tax applied.", new Font("Microsoft Sans Serif", 7, FontStyle.Italic), brush, layout, rightFormat);
                }

                if (_invoice.TaxExemptAll)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"This order has all tax exemption applied.", new Font("Microsoft Sans Serif", 7, FontStyle.Italic), brush, layout, rightFormat);
                }

                if (_invoice.ShippingCost > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Delivery Cost: ${_invoice.ShippingCost.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.DepositAmount > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Deposit Amount: ${_invoice.DepositAmount.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }


                // The four settlement lines print unconditionally, so zero values appear as $0.00.
                layout.Y += positionY;
                graphics.DrawString($"Total: ${_invoice.Total.ToString("N2")}", normalFont, brush, layout, rightFormat);
                layout.Y += positionY;
                graphics.DrawString($"Paid: ${_invoice.Paid.ToString("N2")}", normalFont, brush, layout, rightFormat);
                layout.Y += positionY;
                graphics.DrawString($"Due: ${_invoice.Due.ToString("N2")}", normalFont, brush, layout, rightFormat);
                layout.Y += positionY;
                graphics.DrawString($"Change: ${_invoice.Change.ToString("N2")}", normalFont, brush, layout, rightFormat);

                // Tips print whenever in-store tipping is enabled, even when Tips is zero.
                if (_invoice.InStoreTipEnabled)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Tips: ${_invoice.Tips.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                StringFormat leftFormat = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near };
                StringFormat rightFormat2 = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };

                layout.Y += positionY;

                // Heading for the payment breakdown. Each tender line below prints only when its
                // amount is positive, so a tender with zero is omitted.
                graphics.DrawString("Received Payment: ", normalFont, brush, layout, leftFormat);

                if (_invoice.Cash > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Cash: ${_invoice.Cash.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.Debit > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Debit: ${_invoice.Debit.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.Credit > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Credit: ${_invoice.Credit.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.StoreCredit > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Store Credit: ${_invoice.StoreCredit.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                if (_invoice.GiftCard > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Gift Card: ${_invoice.GiftCard.ToString("N2")}", normalFont, brush, layout, rightFormat);
                }

                // A positive refund adds a divider and a 14-point 'Refunded:' label, with the
                // amount right aligned one line lower.
                if (_invoice.Refund > 0)
                {
                    layout.Y += positionY;
                    graphics.DrawString("----------------------------------", normalFont, brush, layout, leftFormat);
                    layout.Y += 15;
                    graphics.DrawString("-----------------------------------", normalFont, brush, layout, rightFormat2);

                    layout.Y += positionY;
                    graphics.DrawString("Refunded: ", new Font("Microsoft Sans Serif", 14, FontStyle.Regular), brush, layout, leftFormat);

                    layout.Y += positionY;
                    graphics.DrawString($"${_invoice.Refund.ToString("N2")}", new Font("Microsoft Sans Serif", 14, FontStyle.Regular), brush, layout, rightFormat);
                }

                // One extra gap goes before savings or product count, only when at least one of
                // them will print.
                if (_invoice.MemberSavings > 0 || _invoice.ProductCount > 0)
                    layout.Y += positionY;


                if (_invoice.MemberSavings > 0)
                {
                    // Province 'BC' prints 'You Saved', anything else 'Member Savings', both bold
                    // 14-point and centred.
                    if (_invoice.CompanyStateProvince == "BC")
                    {
                        layout.Y += positionY;
                        graphics.DrawString($"You Saved: ${_invoice.MemberSavings.ToString("N2")}", new Font("Microsoft Sans Serif", 14, FontStyle.Bold), brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                    }
                    else
                    {
                        layout.Y += positionY;
                        graphics.DrawString($"Member Savings: ${_invoice.MemberSavings.ToString("N2")}", new Font("Microsoft Sans Serif", 14, FontStyle.Bold), brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                    }
                }

                // Product count uses N0 with a 5-unit extra gap; 1234 prints '1,234' under an
                // English culture.
                if (_invoice.ProductCount > 0)
                {
                    layout.Y += positionY + 5;
                    graphics.DrawString($"Product Count: {_invoice.ProductCount.ToString("N0")}", normalFont, brush, layout, rightFormat);
                }

                layout.Y += positionY;
                graphics.DrawString("----------------------------------", normalFont, brush, layout, leftFormat);
                layout.Y += 15;
                graphics.DrawString("-----------------------------------", normalFont, brush, layout, rightFormat2);

                if (_invoice.OrderId != null)
                {
                    layout.Y += 10;
                    graphics.DrawString($"Order #{_invoice.OrderId}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }

                // The second divider always follows, with or without the order number line.
                layout.Y += 10;
                graphics.DrawString("----------------------------------", normalFont, brush, layout, leftFormat);
                layout.Y += 16;
                graphics.DrawString("-----------------------------------", normalFont, brush, layout, rightFormat2);

                // The final-sale notice is two centred lines, drawn only when the flag is set.
                if (_invoice.FianlSaleTextShowOnReceipt)
                {
                    layout.Y += positionY;
                    graphics.DrawString("ALL SALES ARE FINAL", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                    layout.Y += positionY;
                    graphics.DrawString("No exchange or returns", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }

                // An extra line step precedes the bottom text, so it sits two steps below the last
                // divider or final-sale notice.
                layout.Y += positionY;
                if (!string.IsNullOrEmpty(_invoice.PosReceiptBottomText))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{_invoice.PosReceiptBottomText}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
                }


                layout.Y += positionY;
                
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        /// <summary>
        /// Draws the card payment record. Labels are chosen first from the card data (language,
        /// copy kind, response code, account and swipe type), then everything is drawn in one pass.
        /// Each optional line adds 20 only when it prints. Type 'Holder' is the customer copy; any
        /// other value, 'Merchant' included, is the merchant copy.
        /// </summary>
        private void PrintCardInvoicePage(object sender, PrintPageEventArgs e)
        {
            if (_cardInvoice != null)
            {
                Rectangle layout = new Rectangle(10, 20, 275, 0);
                var graphics = e.Graphics;

                int positionY = 20;

                string responseText;

                string Title;
                string typeOfTransaction = "";
                string accountTypeText;
                // INTERAC for debit cards, AMERICAN EXPRESS when CardName is 'AMEX', otherwise the
                // card name itself; FLASH may replace it further down.
                string cardNameText = _cardInvoice.CardType == "Debit" ? "INTERAC" : _cardInvoice.CardName == "AMEX" ? "AMERICAN EXPRESS" : _cardInvoice.CardName;
                string cardTypeText;
                string accountTypeValue = "";
                string cardTypeLabel;
                string cardNumberText;
                string dateTimeText;
                string referenceText;
                string authCodeText;
                string copyText;
                string verifyByPinText = "";
                string chipSwipedText;
                string cardKeyedText = "";
                string declineText = "";
                string chipMalfunctionText = "";
                string cardholderAgreementText = "";
                string signatureMsg = "";
                string retainCopyText = "";
                // Set in the signature section for credit accounts with CVM B or S, so the tap
                // amount rule does not add a second signature block.
                bool alreadySigned = false;

                // ResponseCode must be numeric text: a null or non-numeric value makes int.Parse
                // throw out of the page handler. Leading zeros are fine, so '00' parses to 0 and
                // '051' to 51.
                var responseCode = int.Parse(_cardInvoice.ResponseCode);

                // Prefers TvrTcacc and falls back to TvrArqc when it is null or empty.
                var tvrText = !string.IsNullOrEmpty(_cardInvoice.TvrTcacc) ? _cardInvoice.TvrTcacc : _cardInvoice.TvrArqc;

                // French labels are used only on the customer copy; merchant copies are always in
                // English, whatever LanguageCode says.
                if (_cardInvoice.LanguageCode == "French" && _cardInvoice.Type == "Holder")
                {
                    Title = "RELEVE DE TRANSACTION";
                    accountTypeText = "COMPTE";
                    cardTypeLabel = "Type de carte";
                    cardNumberText = "NUMERO CARTE";
                    dateTimeText = "DATE/HEURE";
                    referenceText = "NUMERO REF";
                    authCodeText = "AUTOR #";
                    copyText = "*** COPIE DU CLIENT ***";
                    verifyByPinText = "";

                    chipSwipedText = "CARTE A PUCE GLISSEE";

                    cardKeyedText = "CARTE A PUCE TAPEE";

                    signatureMsg = "OPERATION SANS SIGNATURE";

                    // Only codes '04' and '00' set a French type; any other code leaves TYPE
                    // blank, whereas the English branch defaults to PURCHASE.
                    if (_cardInvoice.TranscationType == "04")
                    {
                        typeOfTransaction = "REMISE D’ACHAT";
                    }
                    else if (_cardInvoice.TranscationType == "00")
                    {
                        typeOfTransaction = "ACHAT";
                    }

                    // Codes 991 and 990 get a decline reason, printed with the code in the result
                    // area; other codes leave it empty.
                    if (_cardInvoice.ResponseCode == "991")
                    {
                        declineText = "CARTE RETIREE";
                    }
                    else if (_cardInvoice.ResponseCode == "990")
                    {
                        declineText = "REFUSEE PAR LA CARTE";
                    }

                    // French copies translate only savings and chequing accounts; any other
                    // account type leaves nothing after the card name.
                    if (_cardInvoice.AccountType == "SAVINGS")
                    {
                        accountTypeValue = "EPARGNE";
                    }
                    else if (_cardInvoice.AccountType == "CHEQUING")
                    {
                        accountTypeValue = "CHEQUE";
                    }

                    // Response bands: below 50 is approved; exactly 60, 990, 991, 113 or 99 is not
                    // completed; anything else is refused. So 0 is approved, 51 refused and 99 not
                    // completed.
                    if (responseCode < 50)
                    {
                        responseText = "APPROUVEE - MERCI"; // 00
                    }
                    else if (responseCode is 60 or 990 or 991 or 113 or 99)
                    {
                        responseText = "OPERATION NON COMPLETEE"; // 60
                    }
                    else
                    {
                        responseText = "OPERATION REFUSEE"; // 51
                    }

                    // The retain-this-copy reminder appears only on credit-account customer
                    // copies, in either language.
                    if (_cardInvoice.AccountType == "CREDIT")
                    {
                        retainCopyText = "IMPORTANT - conserver cette copie pour vos dossiers";
                    }

                }
                else
                {
                    // Covers merchant copies and non-French customer copies. TYPE starts as
                    // PURCHASE and is overridden only by codes '04' (REFUND) and '00'.
                    Title = "TRANSACTION RECORD";
                    typeOfTransaction = "PURCHASE";
                    accountTypeText = "ACCT";
                    cardTypeLabel = "Card Type";
                    cardNumberText = "CARD NUMBER";
                    dateTimeText = "DATE/TIME";
                    referenceText = "REFERENCE #";
                    authCodeText = "AUTHORIZATION #";

                    chipSwipedText = "CHIP CARD SWIPED";

                    cardKeyedText = "CHIP CARD KEYED";

                    signatureMsg = "NO SIGNATURE TRANSACTION";

                    if (_cardInvoice.TranscationType == "04")
                    {
                        typeOfTransaction = "REFUND";
                    }
                    else if (_cardInvoice.TranscationType == "00")
                    {
                        typeOfTransaction = "PURCHASE";
                    }

                    // Flagged only on approved merchant copies where CardType is 'MasterCard' and
                    // the swipe indicator is Q.
                    if (responseCode < 50 && _cardInvoice.CardType == "MasterCard" && _cardInvoice.SwipeIndicator == "Q" && _cardInvoice.Type == "Merchant")
                    {
                        chipMalfunctionText = "CHIP CARD MALFUNCTION";
                    }

                    if (_cardInvoice.ResponseCode == "991")
                    {
                        declineText = "CARD REMOVED";
                    }
                    else if (_cardInvoice.ResponseCode == "990")
                    {
                        declineText = "DECLINED BY CARD";
                    }

                    // In English the account type prints only for debit cards, exactly as
                    // received. This is the only path where it can be 'DEFAULT', which swaps the
                    // card name to FLASH below.
                    if (_cardInvoice.CardType == "Debit")
                    {
                        accountTypeValue = _cardInvoice.AccountType;
                    }

                    // Customer copy: the PIN text stays empty, and credit accounts get the retain
                    // reminder.
                    if (_cardInvoice.Type == "Holder")
                    {
                        copyText = "*** CUSTOMER COPY ***";
                        verifyByPinText = "";

                        if (_cardInvoice.AccountType == "CREDIT")
                        {
                            retainCopyText = "IMPORTANT - retain this copy for your records";
                        }

                    }
                    else
                    {
                        copyText = "*** MERCHANT COPY ***";

                        // && binds tighter than ||, so this reads as P, or B, or (non-debit and
                        // swipe C). A non-debit card with swipe indicator C gets VERIFIED BY PIN
                        // whatever its CVM indicator.
                        if (_cardInvoice.CvmIndicator == "P" || _cardInvoice.CvmIndicator == "B" || (_cardInvoice.CardType != "Debit") && (_cardInvoice.SwipeIndicator == "C"))
                        {
                            verifyByPinText = "VERIFIED BY PIN";
                        }
                        // The cardholder agreement wording is set only on merchant copies of
                        // purchases (type '00') with CVM B or S. Everywhere else it stays empty,
                        // and the later calls that print it draw a blank line.
                        if ((_cardInvoice.CvmIndicator == "B" || _cardInvoice.CvmIndicator == "S") && _cardInvoice.TranscationType == "00")
                        {
                            cardholderAgreementText = "CARDHOLDER WILL PAY CARD ISSUER ABOVE AMOUNT PURSUANT TO CARDHOLDER AGREEMENT";
                        }

                    }

                    // Same banding as the French branch: below 50 approved, the listed codes not
                    // completed, the rest not approved.
                    if (responseCode < 50)
                    {
                        responseText = "APPROVED - THANK YOU"; // 00
                    }
                    else if (responseCode is 60 or 990 or 991 or 113 or 99)
                    {
                        responseText = "TRANSACTION NOT COMPLETED"; // 60
                    }
                    else
                    {
                        responseText = "TRANSACTION NOT APPROVED"; // 51
                    }

                }

                
                // The card type line below is drawn only for debit cards, where this value is
                // Interac.
                if (_cardInvoice.CardType == "Debit")
                {
                    cardTypeText = "Interac";
                }
                else
                {
                    cardTypeText = _cardInvoice.CardType;
                }

                // A debit account type of 'DEFAULT' replaces the card name with FLASH, so the
                // account line reads 'ACCT: FLASH  DEFAULT' followed by the amount.
                if (accountTypeValue == "DEFAULT")
                {
                    cardNameText = "FLASH";
                }


                Font normalFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
                SolidBrush brush = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                // The title is drawn at the starting Y of 20 with no step, followed by up to three
                // centred address lines.
                graphics.DrawString(Title, normalFont, brush, layout, centerFormat);

                if (!string.IsNullOrEmpty(_cardInvoice.AddressOne))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_cardInvoice.AddressOne, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_cardInvoice.AddressTwo))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_cardInvoice.AddressTwo, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_cardInvoice.AddressThree))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_cardInvoice.AddressThree, normalFont, brush, layout, centerFormat);
                }

                Font font = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
                SolidBrush brushStyle = new SolidBrush(Color.Black);

                //align near
                StringFormat nearFormat = new StringFormat();
                nearFormat.Alignment = StringAlignment.Near;
                nearFormat.LineAlignment = StringAlignment.Near;

                //align center
                StringFormat centerFormat2 = new StringFormat();
                centerFormat2.Alignment = StringAlignment.Center;
                centerFormat2.LineAlignment = StringAlignment.Center;

                // The transaction type opens the body; from here the text is 8-point and left
                // aligned.
                layout.Y += positionY;
                graphics.DrawString($"TYPE: {typeOfTransaction}", font, brushStyle, layout, nearFormat);

                layout.Y += 20;

                // The leading spaces shift the visible dashes right of centre, above and below the
                // amount line.
                graphics.DrawString($"               ----------", font, brushStyle, layout, centerFormat2);

                layout.Y += 7;
                // Account label, card name, account type and amount, spaced apart by literal
                // blanks. Amount is a string and prints exactly as received.
                graphics.DrawString($"{accountTypeText}: {cardNameText}  {accountTypeValue}              $   {_cardInvoice.Amount}", font, brushStyle, layout, nearFormat);

                layout.Y += 25;

                graphics.DrawString($"               ----------", font, brushStyle, layout, centerFormat2);

                // The card type line appears only for debit cards.
                if (_cardInvoice.CardType == "Debit")
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{cardTypeLabel}:              {cardTypeText}", font, brushStyle, layout, nearFormat);

                }

                layout.Y += positionY;
                graphics.DrawString($"{cardNumberText}:            {_cardInvoice.CardNumber}", font, brushStyle, layout, nearFormat);

                layout.Y += positionY;
                // Every '-' in TranscationDate becomes '/', and the time is appended after a
                // space.
                string transactionDateFormat = _cardInvoice.TranscationDate.Replace('-', '/');
                graphics.DrawString($"{dateTimeText}:              {transactionDateFormat + " " + _cardInvoice.TranscationTime}", font, brushStyle, layout, nearFormat);

                layout.Y += positionY;
                // The reference is followed by the swipe indicator, with Q shown as C: reference
                // R1 with indicator Q prints 'R1 C'.
                graphics.DrawString($"{referenceText}:            {_cardInvoice.Reference} {(_cardInvoice.SwipeIndicator == "Q" ? "C" : _cardInvoice.SwipeIndicator)}", font, brushStyle, layout, nearFormat);

                layout.Y += positionY;
                graphics.DrawString($"{authCodeText}:        {_cardInvoice.AuthCode}", font, brushStyle, layout, nearFormat);

                // When any of the three fields is set, this line goes 40 lower and prints
                // AppPreferredName, else AppLabel. With only CardName set it leaves a 40-unit gap
                // with no text.
                if (!string.IsNullOrEmpty(_cardInvoice.AppLabel) ||
                !string.IsNullOrEmpty(_cardInvoice.AppPreferredName) ||
                !string.IsNullOrEmpty(_cardInvoice.CardName)
                )
                {
                    layout.Y += 40;
                    graphics.DrawString($"{(!string.IsNullOrEmpty(_cardInvoice.AppPreferredName) ? _cardInvoice.AppPreferredName : !string.IsNullOrEmpty(_cardInvoice.AppLabel) ? _cardInvoice.AppLabel : "")}", font, brushStyle, layout, nearFormat);
                }

                if (!string.IsNullOrEmpty(_cardInvoice.Aid))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{_cardInvoice.Aid}", font, brushStyle, layout, nearFormat);
                }

                // TVR and TSI share a line when either exists. The line is suppressed whenever
                // TvrArqc equals the literal compared here, even if TvrTcacc has a value.
                if ((!string.IsNullOrEmpty(tvrText) || !string.IsNullOrEmpty(_cardInvoice.Tsi)) && _cardInvoice.TvrArqc != "0000000000")
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{tvrText + " " + _cardInvoice.Tsi}", font, brushStyle, layout, nearFormat);
                }

                // PIN verification is shown for approved transactions with CVM P or B. On customer
                // copies verifyByPinText is empty, so only the 20-unit gap shows.
                if (!string.IsNullOrEmpty(_cardInvoice.CvmIndicator) && (_cardInvoice.CvmIndicator == "P" || _cardInvoice.CvmIndicator == "B") && responseCode < 50)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{verifyByPinText}", font, brushStyle, layout, nearFormat);
                }

                // Swipe indicator F prints the chip-swiped text and M the keyed text, each only
                // for approved transactions.
                if (!string.IsNullOrEmpty(_cardInvoice.SwipeIndicator) && _cardInvoice.SwipeIndicator == "F" && responseCode < 50)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{chipSwipedText}", font, brushStyle, layout, nearFormat);
                }

                if (!string.IsNullOrEmpty(_cardInvoice.SwipeIndicator) && _cardInvoice.SwipeIndicator == "M" && responseCode < 50)
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{cardKeyedText}", font, brushStyle, layout, nearFormat);
                }

                // The malfunction note, when set, is drawn smaller, at 7 points.
                if (!string.IsNullOrEmpty(chipMalfunctionText))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{chipMalfunctionText}", new Font("Microsoft Sans Serif", 7, FontStyle.Regular), brushStyle, layout, nearFormat);
                }

                if (!string.IsNullOrEmpty(_cardInvoice.InvoiceNumber))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{"INVOICE NUMBER " + _cardInvoice.InvoiceNumber}", font, brushStyle, layout, nearFormat);
                }

                // FF/DT appears only on merchant copies of purchases.
                if (!string.IsNullOrEmpty(_cardInvoice.FFDT) && _cardInvoice.Type == "Merchant" && _cardInvoice.TranscationType == "00")
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{"FF/DT " + _cardInvoice.FFDT}", font, brushStyle, layout, nearFormat);
                }

                Font font2 = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
                SolidBrush brushStyle2 = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat3 = new StringFormat();
                centerFormat3.Alignment = StringAlignment.Center;
                centerFormat3.LineAlignment = StringAlignment.Center;

                // A 40-unit gap separates the card data from the result block.
                layout.Y += 40;
                // For 991 and 990, the decline reason and code share one left-aligned line, e.g.
                // 'CARD REMOVED - 991', with the result text centred below. No signature logic
                // runs for these codes.
                if (_cardInvoice.ResponseCode == "991" || _cardInvoice.ResponseCode == "990")
                {
                    graphics.DrawString($"{declineText} - {_cardInvoice.ResponseCode}", font2, brushStyle2, layout, nearFormat);
                    layout.Y += positionY;
                    graphics.DrawString($"{responseText}", font2, brushStyle2, layout, centerFormat3);
                }
                else
                {
                    layout.Y += positionY;
                    // Other codes print ISO code, response code and result on one centred line:
                    // ISO '00' with response '000' prints '00/000    APPROVED - THANK YOU'.
                    graphics.DrawString($"{_cardInvoice.ISO}/{_cardInvoice.ResponseCode}    {responseText}", font2, brushStyle2, layout, centerFormat3);

                    // CVM B or S on a credit account marks the signature as handled. On the
                    // merchant copy it also draws the signature line with the agreement text
                    // beneath.
                    if (_cardInvoice.CvmIndicator == "B" || _cardInvoice.CvmIndicator == "S")
                    {
                        if (_cardInvoice.AccountType == "CREDIT")
                        {
                            alreadySigned = true;
                        }

                        if (_cardInvoice.Type == "Merchant" && _cardInvoice.AccountType == "CREDIT")
                        {
                            layout.Y += 50;
                            graphics.DrawString($"X________________________________", font2, brushStyle2, layout, centerFormat3);
                            layout.Y += positionY;
                            graphics.DrawString($"SIGNATURE", font2, brushStyle2, layout, centerFormat3);

                            layout.Y += 40;
                            graphics.DrawString($"{cardholderAgreementText}", new Font("Microsoft Sans Serif", 6, FontStyle.Regular), brushStyle2, layout, centerFormat3);
                        }
                    }

                    // For swipe indicators T and H the amount decides. Up to 100.00, both copies
                    // print the no-signature message; above 100.00, only the merchant copy gets a
                    // signature block. Both cases are skipped once a credit signature was handled.
                    // So '85.00' with CVM P prints 'NO SIGNATURE TRANSACTION'.
                    if (_cardInvoice.SwipeIndicator == "T" || _cardInvoice.SwipeIndicator == "H")
                    {
                        // Amount is parsed as decimal under the current culture; text that is not
                        // a number throws here.
                        if (decimal.Parse(_cardInvoice.Amount) <= 100.00M && !alreadySigned)
                        {
                            layout.Y += positionY;
                            graphics.DrawString($"{signatureMsg}", font2, brushStyle2, layout, centerFormat3);
                        }
                        else if (decimal.Parse(_cardInvoice.Amount) > 100.00M && _cardInvoice.Type == "Merchant" && !alreadySigned)
                        {
                            // With CVM P, e.g. '150.00' on a merchant copy, the signature line is
                            // drawn and the agreement line beneath it is blank, since that text
                            // needs CVM B or S.
                            layout.Y += 50;
                            graphics.DrawString($"X________________________________", font2, brushStyle2, layout, centerFormat3);
                            layout.Y += positionY;
                            graphics.DrawString($"SIGNATURE", font2, brushStyle2, layout, centerFormat3);

                            layout.Y += 40;
                            graphics.DrawString($"{cardholderAgreementText}", new Font("Microsoft Sans Serif", 6, FontStyle.Regular), brushStyle2, layout, centerFormat3);
                        }
                    }
                }

                // Customer copies always reserve the retain-copy line; for non-credit accounts it
                // is blank.
                if (_cardInvoice.Type == "Holder")
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{retainCopyText}", new Font("Microsoft Sans Serif", 6, FontStyle.Regular), brushStyle2, layout, centerFormat3);
                }


                layout.Y += positionY;
                // The copy label closes the record, e.g. '*** MERCHANT COPY ***', or '*** COPIE DU
                // CLIENT ***' on French customer copies.
                graphics.DrawString($"{copyText}", font2, brushStyle2, layout, centerFormat3);
            }
        }

        /// <summary>
        /// Draws a pick ticket for an online or queued order. It shows the logo, the framed order
        /// code and optional POS id, and the order facts. Then come the fulfilment mode with
        /// address or pickup details, and the products merged by SKU and name. Nothing is drawn
        /// when _expressCheckout is null.
        /// </summary>
        private void PrintExpressCheckoutPage(object sender, PrintPageEventArgs e)
        {
            if (_expressCheckout != null)
            {
                Rectangle layout = new Rectangle(10, 20, 275, 0);
                var graphics = e.Graphics;
                int positionY = 20;

                Font normalFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);
                SolidBrush brush = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                Font boldFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular);

                Font normalFont2 = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
                Font mediumFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
                Font textFont = new Font("Microsoft Sans Serif", 8, FontStyle.Regular);

                SolidBrush brushStyle = new SolidBrush(Color.Black);

                //align near
                StringFormat nearFormat = new StringFormat();
                nearFormat.Alignment = StringAlignment.Near;
                nearFormat.LineAlignment = StringAlignment.Near;

                // After the logo, the first dashed rule is drawn at the Y the logo left, without a
                // line step.
                PrintPictureStar(ref graphics, ref layout, ref positionY);

                graphics.DrawString("----------------------------------", textFont, brushStyle, layout, centerFormat);

                layout.Y += positionY;
                // OrderType supplies the caption, so 'Online' gives 'Online Code :'; the code
                // follows in 12-point type.
                graphics.DrawString($"{_expressCheckout.OrderType} Code : ", textFont, brushStyle, layout, centerFormat);
                layout.Y += positionY;
                graphics.DrawString(_expressCheckout.OnlineOrderCode.ToString(), boldFont, brushStyle, layout, centerFormat);

                layout.Y += positionY;

                // The POS order id block appears only once an order id has been generated; both
                // caption and value are centred.
                if (_expressCheckout.GeneratedOrderId.HasValue)
                {
                    graphics.DrawString("POS Order Id : ", textFont, brushStyle, layout, centerFormat);
                    layout.Y += positionY;
                    graphics.DrawString($"{_expressCheckout.GeneratedOrderId}", boldFont, brushStyle, layout, centerFormat);
                    layout.Y += positionY;
                }

                graphics.DrawString("----------------------------------", textFont, brushStyle, layout, centerFormat);

                layout.Y += positionY;
                // Buddi orders get an extra banner line before the date.
                if (_expressCheckout.IsBuddiOrder)
                {
                    graphics.DrawString($"---------Buddi Order---------", textFont, brushStyle, layout, centerFormat);
                    layout.Y += positionY;
                }

                graphics.DrawString($"Date: {_expressCheckout.OrderDate}", textFont, brushStyle, layout, centerFormat);

                layout.Y += positionY;
                graphics.DrawString($"Total Amount: ${_expressCheckout.Total}", textFont, brushStyle, layout, centerFormat);

                layout.Y += positionY;
                if (!string.IsNullOrEmpty(_expressCheckout.LastFourDigits))
                {
                    graphics.DrawString($"Last four digits : {_expressCheckout.LastFourDigits}", textFont, brushStyle, layout, nearFormat);

                    layout.Y += positionY;
                }

                if (!string.IsNullOrEmpty(_expressCheckout.CustomerName))
                {
                    graphics.DrawString($"Customer Name: {_expressCheckout.CustomerName}", normalFont2, brush, layout, nearFormat);
                    layout.Y += positionY;
                }

                // Paid maps to 'Paid' or 'Not Paid' in 10-point type, followed by a 33-unit step.
                graphics.DrawString($"Payment Status: {(_expressCheckout.Paid ? "Paid" : "Not Paid")}", mediumFont, brush, layout, nearFormat);

                layout.Y += 33;

                // Without an address the order is a pickup. Curbside wins over drive-through, and
                // plain store pickup is the fallback; only the store pickup label is centred.
                if (string.IsNullOrEmpty(_expressCheckout.Address))
                {
                    if (_expressCheckout.CurbSidePickUp)
                    {
                        graphics.DrawString($"[CurbSide PickUp]", normalFont2, brush, layout, nearFormat);
                    }
                    else if (_expressCheckout.DriveThroughPickUp)
                    {
                        graphics.DrawString($"[DriveThrough PickUp]", normalFont2, brush, layout, nearFormat);
                    }
                    else
                    {
                        graphics.DrawString($"[Store PickUp]", textFont, brushStyle, layout, centerFormat);
                    }

                }
                else
                {
                    // With an address the order is shipping or delivery, and the address lines
                    // follow either label.
                    if (_expressCheckout.ForShipping)
                    {
                        graphics.DrawString($"[Shipping]", textFont, brushStyle, layout, centerFormat);
                    }
                    else
                    {
                        graphics.DrawString($"[Delivery]", textFont, brushStyle, layout, centerFormat);

                        if (_expressCheckout.PreferredDeliveryTime != null)
                        {
                            // PreferredDeliveryTime is taken as hours added to today's midnight
                            // and printed on a 12-hour clock, e.g. 13.5 becomes '01:30 PM'. Values
                            // of 24 or more roll into the next day, so 26 prints '02:00 AM'.
                            TimeSpan time = TimeSpan.FromHours((double)_expressCheckout.PreferredDeliveryTime);
                            DateTime referenceDate = DateTime.Today.Add(time);
                            string formattedTime = referenceDate.ToString("hh:mm tt");
                            layout.Y += positionY;
                            graphics.DrawString($"Preferred Delivery Time: {formattedTime}", textFont, brushStyle, layout, centerFormat);
                        }

                    }

                    layout.Y += positionY;
                    graphics.DrawString($"Address: {_expressCheckout.Address}", normalFont2, brush, layout, nearFormat);

                    if (!string.IsNullOrEmpty(_expressCheckout.AddressTwo))
                    {
                        layout.Y += positionY;
                        graphics.DrawString($"{_expressCheckout.AddressTwo}", normalFont2, brush, layout, nearFormat);
                    }

                    if (!string.IsNullOrEmpty(_expressCheckout.City))
                    {
                        layout.Y += positionY;
                        // City, state and postal code share a line, printed only when City is set.
                        graphics.DrawString($"{_expressCheckout.City}, {_expressCheckout.State}, {_expressCheckout.PostalCode}", normalFont2, brush, layout, nearFormat);
                    }

                    if (!string.IsNullOrEmpty(_expressCheckout.Phone))
                    {
                        layout.Y += positionY;
                        graphics.DrawString($"{_expressCheckout.Phone}", normalFont2, brush, layout, nearFormat);
                    }
                }

                if (!string.IsNullOrEmpty(_expressCheckout.PickUpDate))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Pickup Date: {_expressCheckout.PickUpDate}", normalFont2, brush, layout, nearFormat);
                }

                if (!string.IsNullOrEmpty(_expressCheckout.PickUpTime))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"Pickup Time: {_expressCheckout.PickUpTime}", normalFont2, brush, layout, nearFormat);
                }

                layout.Y += positionY;
                graphics.DrawString($"Products:", mediumFont, brush, layout, nearFormat);

                // Lines with the same SKU and product name are merged: quantities are summed and
                // the location comes from the first line. Two lines of one SKU with quantities 1
                // and 2 become one entry printed 'X 3'.
                var newProducts = _expressCheckout.Products
                .GroupBy(item => new
                {
                    item.SKU,
                    item.ProductName,
                })
                .Select(group => new
                {
                    SKU = group.Key.SKU,
                    Quantity = group.Sum(item => item.Quantity),
                    ProductName = group.First().ProductName,
                    Location = group.First().Location,
                    Count = group.Count()
                })
                .ToList();

                foreach (var item in newProducts)
                {

                    // Each product row starts with the full 275 budget; availableWidth tracks what
                    // is left on the current row as pieces are placed.
                    int initialAvailableWidth = 275;

                    float availableWidth = initialAvailableWidth;

                    // Products without a name draw nothing here but still get the 20-unit step and
                    // their location line below.
                    if (!string.IsNullOrEmpty(item.ProductName))
                    {
                        
                        graphics.DrawString($"\n", normalFont, brushStyle, layout, centerFormat);

                        var itemFont = new Font("Microsoft Sans Serif", 12, FontStyle.Bold);

                        layout.Y += positionY;

                        var productName = item.ProductName;
                        var qty = "X " + item.Quantity.ToString();
                        var sku = item.SKU;

                        // The widths are measured for the exact strings drawn below, separators
                        // included, so the fit checks cover them.
                        float productNameWidth = graphics.MeasureString($" - {productName}", normalFont2).Width;
                        float qtyWidth = graphics.MeasureString(qty ?? "", mediumFont).Width;
                        float skuWidth = graphics.MeasureString($"  - {sku}", normalFont2).Width;


                        float totalTextWidth = qtyWidth + skuWidth + productNameWidth;

                        // If quantity, SKU and name fit in 275 together, they go on one row, with
                        // X moving by each measured width.
                        if (totalTextWidth <= initialAvailableWidth)
                        {
                            graphics.DrawString(qty, itemFont, brush, layout, nearFormat);
                            layout.X += (int)qtyWidth;

                            graphics.DrawString($"  - {sku}", normalFont2, brush, layout, nearFormat);
                            layout.X += (int)skuWidth;

                            graphics.DrawString($" - {productName}", normalFont2, brushStyle, layout, nearFormat);
                        }
                        else
                        {
                            // Otherwise each piece is placed if it fits in what remains; SKU and
                            // name wrap to a new row when they do not.
                            if (qtyWidth <= availableWidth)
                            {
                                graphics.DrawString(qty, itemFont, brush, layout, nearFormat);
                                layout.X += (int)qtyWidth;
                                availableWidth -= qtyWidth;
                            }

                            if (skuWidth <= availableWidth)
                            {
                                graphics.DrawString($"  - {sku}", normalFont2, brush, layout, nearFormat);
                                layout.X += (int)skuWidth;
                                availableWidth -= skuWidth;
                            }
                            else
                            {
                                // Wrapping resets X to 10, moves Y down 20 and restores the full
                                // budget before the piece is drawn.
                                layout.X = 10;
                                layout.Y += 20;
                                availableWidth = initialAvailableWidth;
                                graphics.DrawString($"  - {sku}", normalFont2, brush, layout, nearFormat);
                                layout.X += (int)skuWidth;
                                availableWidth -= skuWidth;
                            }

                            if (productNameWidth <= availableWidth)
                            {
                                graphics.DrawString($" - {productName}", normalFont2, brushStyle, layout, nearFormat);
                                layout.X += (int)productNameWidth;
                                availableWidth -= productNameWidth;
                            }
                            else
                            {
                                // A name wider than the full row is still drawn from the new row's
                                // start and leaves availableWidth negative, which the location
                                // check below reads.
                                layout.X = 10;
                                layout.Y += 20;
                                availableWidth = initialAvailableWidth;
                                graphics.DrawString($" - {productName}", normalFont2, brushStyle, layout, nearFormat);
                                layout.X += (int)productNameWidth;
                                availableWidth -= productNameWidth;
                            }
                        }
                    }

                    // Resets the row for the location line or next product: height 0, X back to 10
                    // and Y down 20.
                    layout.Height = 0;
                    layout.X = 10;
                    layout.Y += 20;
                    if (!string.IsNullOrEmpty(item.Location))
                    {
                        // After an overflowing name, the location gets 10 extra units of space.
                        if (availableWidth < 0) layout.Y += 10;
                        graphics.DrawString($" Location: {item.Location} ", textFont, brush, layout, nearFormat);
                    }

                }

                // Two line steps of space before the closing rule.
                layout.Y += positionY * 2;

                graphics.DrawString("----------------------------------", textFont, brushStyle, layout, centerFormat);

                layout.Y += positionY;
            }
        }

        /// <summary>
        /// Draws a store credit slip. It shows the logo and company block, then the register and
        /// print time. The code, current value and expiry follow between dashed rules, and two
        /// reminder lines close the slip. Nothing is drawn when _storeCredit is null.
        /// </summary>
        private void PrintStoreCreditPage(object sender, PrintPageEventArgs e)
        {
            if (_storeCredit != null)
            {
                Rectangle layout = new Rectangle(10, 20, 275, 0);
                var graphics = e.Graphics;

                int positionY = 20;


                Font normalFont = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular);
                SolidBrush brush = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                // print image
                PrintPictureStar(ref graphics, ref layout, ref positionY);
           
                // The company name is drawn at the Y the logo left, without a step, and is not
                // checked for empty.
                graphics.DrawString(_storeCredit.CompanyName, normalFont, brush, layout, centerFormat);

                if (!string.IsNullOrEmpty(_storeCredit.CompanyWebSite))
                { 
                    layout.Y += positionY;
                    graphics.DrawString(_storeCredit.CompanyWebSite, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_storeCredit.CompanyAddress))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_storeCredit.CompanyAddress, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_storeCredit.CompanyCity) ||
                    !string.IsNullOrEmpty(_storeCredit.CompanyStateProvince) ||
                    !string.IsNullOrEmpty(_storeCredit.CompanyPostalCode) ||
                    !string.IsNullOrEmpty(_storeCredit.CompanyCountry))
                {
                    layout.Y += positionY;
                    graphics.DrawString($"{_storeCredit.CompanyCity}, {_storeCredit.CompanyStateProvince} {_storeCredit.CompanyPostalCode}, {_storeCredit.CompanyCountry}", normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_storeCredit.CompanyPhone))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_storeCredit.CompanyPhone, normalFont, brush, layout, centerFormat);
                }

                Font smallFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular);
                SolidBrush smallBrush = new SolidBrush(Color.Black);

                //align near
                StringFormat nearFormat = new StringFormat();
                nearFormat.Alignment = StringAlignment.Near;
                nearFormat.LineAlignment = StringAlignment.Near;


                layout.Y += positionY;
                graphics.DrawString($"{_storeCredit.Register}", smallFont, smallBrush, layout, nearFormat);

                layout.Y += positionY;
                // The timestamp is the moment of printing, not a value from the DTO: weekday,
                // month, day, year and 12-hour time.
                graphics.DrawString(DateTime.Now.ToString("ddd MMM dd yyyy hh:mm tt"), smallFont, smallBrush, layout, nearFormat);

                //align far
                StringFormat farFormat = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };

                StringFormat rightFormat = new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far };

                // Divider pattern: the left run at Y, then the right run 21 lower with its bottom
                // on that Y, sized for the 12-point dashes.
                layout.Y += positionY;
                graphics.DrawString("-------------------------", smallFont, smallBrush, layout, nearFormat);
                layout.Y += 21;
                graphics.DrawString("-------------------------", smallFont, smallBrush, layout, farFormat);

                layout.Y += positionY;
                // The credit code is upper-cased and shown in 18-point type; a null Code throws
                // here.
                graphics.DrawString($"{_storeCredit.Code.ToUpper()}", new Font("Microsoft Sans Serif", 18, FontStyle.Regular), smallBrush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

                layout.Y += positionY;
                // 'Current Value:' is on the left, and the amount is right aligned 24 lower with
                // its bottom on that Y, bringing it up beside the label.
                graphics.DrawString($"Current Value:", new Font("Microsoft Sans Serif", 14, FontStyle.Regular), smallBrush, layout, nearFormat);
                layout.Y += positionY + 4;

                graphics.DrawString($"${_storeCredit.CurrentValue.ToString("N2")}", new Font("Microsoft Sans Serif", 14, FontStyle.Regular), smallBrush, layout, rightFormat);

                StringFormat centerFormat2 = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };

                layout.Y += positionY;
                graphics.DrawString("-------------------------", smallFont, smallBrush, layout, nearFormat);
                layout.Y += 21;
                graphics.DrawString("-------------------------", smallFont, smallBrush, layout, farFormat);

                layout.Y += positionY;
                graphics.DrawString($"Expiration Date:", new Font("Microsoft Sans Serif", 14, FontStyle.Regular), smallBrush, layout, centerFormat2);

                layout.Y += positionY;
                // EndDate uses the same format as the print timestamp.
                graphics.DrawString($"{_storeCredit.EndDate.ToString("ddd MMM dd yyyy hh:mm tt")}", new Font("Microsoft Sans Serif", 14, FontStyle.Regular), smallBrush, layout, centerFormat2);

                layout.Y += 10;
                graphics.DrawString("-------------------------", smallFont, smallBrush, layout, nearFormat);
                layout.Y += 21;
                graphics.DrawString("-------------------------", smallFont, smallBrush, layout, farFormat);

                layout.Y += positionY;
                graphics.DrawString("Please, use your store credit before expiration date!!!", new Font("Microsoft Sans Serif", 8, FontStyle.Regular), smallBrush, layout, centerFormat2);

                layout.Y += positionY;
                graphics.DrawString("Thanks for your business", new Font("Microsoft Sans Serif", 8, FontStyle.Regular), smallBrush, layout, centerFormat2);
            }
        }

        /// <summary>
        /// Draws the cash drop slip with a 30-unit line step and X of 8. It shows the logo, company
        /// name and title, employee, register, amount and note. A signature line, the print time
        /// and the running copy number follow.
        /// </summary>
        private void PrintCashDropPage(object sender, PrintPageEventArgs e)
        {
            Rectangle layout = new Rectangle(8, 20, 275, 0);
            var graphics = e.Graphics;



            // Incremented before drawing, so the count includes the page being drawn; a later
            // Print on the same instance continues from the previous value.
            _copies++;


            int positionY = 30;

            Font titleFonts = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);
            var brush = new SolidBrush(Color.Black);
            PrintPictureStar(ref graphics, ref layout, ref positionY);

            graphics.DrawString(_cashDrop.CompanyName, titleFonts, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            layout.Y += positionY;
            graphics.DrawString($"CASH DROP", titleFonts, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            Font normalFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);

            StringFormat headerDetailsFormat = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near };

            layout.Y += positionY;
            graphics.DrawString($"Employee Name: {_cashDrop.EmployeeName}", normalFont, brush, layout, headerDetailsFormat);

            layout.Y += positionY;
            graphics.DrawString($"{_cashDrop.Register}", normalFont, brush, layout, headerDetailsFormat);

            layout.Y += positionY;
            graphics.DrawString($"Amount: ${_cashDrop.Amount.ToString("N2")}", normalFont, brush, layout, headerDetailsFormat);

            layout.Y += positionY;
            // The note is printed even when empty, leaving 'Note: ' on its own.
            graphics.DrawString($"Note: {_cashDrop.Note}", normalFont, brush, layout, headerDetailsFormat);

            // The signature rule sits 50 below the note.
            layout.Y += positionY + 20;
            graphics.DrawString("____________________________________", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });


            layout.Y += positionY;

            graphics.DrawString($"SIGNATURE", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            layout.Y += positionY;
            graphics.DrawString(DateTime.Now.ToString("ddd MMM dd yyyy hh:mm tt"), normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            layout.Y += positionY + 20;
            // Shows the running page count, e.g. the third copy prints 'COPY 3'.
            graphics.DrawString($"COPY {_copies}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
        }

        /// <summary>
        /// Draws the end-of-shift cash-out report: sales totals, per-tender totals with transaction
        /// counts, refunds and optional tax totals. An optional bill and coin count with its
        /// computed total follows, then signature and dates. Labels are left aligned and amounts
        /// right aligned, with Far line alignment putting each amount's bottom on the next Y.
        /// </summary>
        private void PrintCashOutPage(object sender, PrintPageEventArgs e)
        {
            Rectangle layout = new Rectangle(8, 20, 275, 0);
            var graphics = e.Graphics;



            // Counts pages as on the cash drop slip; this report does not print the number.
            _copies++;


            int positionY = 30;

            Font titleFonts = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular);

            PrintPictureStar(ref graphics, ref layout, ref positionY);
            var brush = new SolidBrush(Color.Black);
            graphics.DrawString(_cashOut.CompanyName, titleFonts, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            layout.Y += positionY;
            graphics.DrawString($"CASH OUT", titleFonts, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            Font normalFont = new Font("Microsoft Sans Serif", 9, FontStyle.Regular);
            Font normalFont2 = new Font("Microsoft Sans Serif", 7, FontStyle.Regular);
            StringFormat headerDetailsFormat = new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near };

            layout.Y += positionY;
            graphics.DrawString("-------------------------------", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
            layout.Y += 15;
            graphics.DrawString("------------------------------", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });


            layout.Y += 5;
            graphics.DrawString($"Employee Name: {_cashOut.EmployeeName}", normalFont, brush, layout, headerDetailsFormat);

            layout.Y += 25;
            graphics.DrawString($"Terminal {_cashOut.Register}", normalFont, brush, layout, headerDetailsFormat);

            layout.Y += positionY;
            graphics.DrawString($"Total Sales (including tax):", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            // Label at Y, amount 16 lower with its bottom on that Y, so it sits at the right just
            // beside or under the label.
            layout.Y += 16;
            graphics.DrawString($"${_cashOut.TotalSalesIncludingTax.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += positionY;
            graphics.DrawString($"Total Sales (not incluing tax):", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.TotalSalesExcludingTax.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += positionY;
            graphics.DrawString($"Total Discount:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.DiscountTotal.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 16;
            graphics.DrawString($"Total Tips:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.Tips.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            

            layout.Y += 16;
            // Per-tender lines use the 7-point font with 10-unit gaps between pairs: 4 cash
            // transactions prints 'Cash (4 transactions):'.
            graphics.DrawString($"Cash ({_cashOut.CashTransactionCount} transactions):", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.CashSale.ToString("N2")}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });


            layout.Y += 10;
            graphics.DrawString($"Debit ({_cashOut.DebitTransactionCount} transactions):", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });


            layout.Y += 16;
            graphics.DrawString($"${_cashOut.DebitSale.ToString("N2")}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 10;
            graphics.DrawString($"Credit ({_cashOut.CreditTransactionCount} transactions):", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.CreditSale.ToString("N2")}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 10;
            graphics.DrawString($"GiftCard ({_cashOut.GiftTransactionCount} transactions):", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.GiftSale.ToString("N2")}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            // Nullable totals print only when they have a value; zero still prints as $0.00.
            if (_cashOut.TotalVoidTransactions != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Void Transactions:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.TotalVoidTransactions.Value.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }

            layout.Y += 16;
            graphics.DrawString($"Cash In:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.CashIn.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            // One negative line per cash drop, labelled with its time text: Amount 200 prints
            // '-$200.00'. CashDrops must not be null.
            foreach (var item in _cashOut.CashDrops)
            {
                layout.Y += 16;
                graphics.DrawString($"Cash Drop on {item.TimeText}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"-${item.Amount.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            }

            if(_cashOut.TotalRefundIncludingTax != null)
            {

                layout.Y += 16;
                graphics.DrawString($"Total Refund (including tax):", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.TotalRefundIncludingTax.Value.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }


            layout.Y += 16;
            graphics.DrawString($"Cash Refund:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.CashRefund.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 16;
            graphics.DrawString($"Credit Refund:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.CreditReturn.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 16;
            graphics.DrawString($"Debit Refund:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.DebitReturn.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 16;
            graphics.DrawString($"Gift Card Refund:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.GiftCardReturn.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 16;
            graphics.DrawString($"Store Credit Refund:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

            layout.Y += 16;
            graphics.DrawString($"${_cashOut.StoreCreditReturn.ToString("N2")}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            // Each tax total is nullable and prints only when present; the N2 format applies
            // through the nullable value.
            if (_cashOut.HstTaxTotal != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Total HST Tax:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.HstTaxTotal:N2}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }
            if (_cashOut.GstTaxTotal != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Total GST Tax:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.GstTaxTotal:N2}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }
            if (_cashOut.PstTaxTotal != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Total PST Tax:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.PstTaxTotal:N2}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }
            if (_cashOut.VapePstTaxTotal != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Total Vape PST Tax:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.VapePstTaxTotal:N2}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }
            if (_cashOut.PstSkTaxTotal != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Total PST SK Tax:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.PstSkTaxTotal:N2}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }
            if (_cashOut.QstTaxTotal != null)
            {
                layout.Y += positionY;
                graphics.DrawString($"Total QST Tax:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 16;
                graphics.DrawString($"${_cashOut.QstTaxTotal:N2}", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });
            }

            // The count section appears when any denomination is positive; each denomination line
            // prints only when its own count is positive.
            if (_cashOut.HundredBill > 0 || _cashOut.FiftyBill > 0 || _cashOut.TwentyBill > 0 || _cashOut.TenBill > 0 || _cashOut.FiveBill > 0 || _cashOut.TwoCoin > 0 || _cashOut.OneCoin > 0 || _cashOut.TwentyFiveCoin > 0 || _cashOut.TenCoin > 0 || _cashOut.FiveCoin > 0)
            {

                // Computed in double from the counts: 2 twenties, 3 quarters and 1 dime give 40 +
                // 0.75 + 0.1 = 40.85.
                double total = (_cashOut.HundredBill * 100 + _cashOut.FiftyBill * 50 + _cashOut.TwentyBill * 20
                    + _cashOut.TenBill * 10 + _cashOut.FiveBill * 5 + _cashOut.TwoCoin * 2 + _cashOut.OneCoin
                    + _cashOut.TwentyFiveCoin * 0.25 + _cashOut.TenCoin * 0.1 + _cashOut.FiveCoin * 0.05);

                layout.Y += 26;
                graphics.DrawString($"Bill/Coin Count:", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Center });

                if (_cashOut.HundredBill > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$100 x {_cashOut.HundredBill.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.FiftyBill > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$50 x {_cashOut.FiftyBill.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.TwentyBill > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$20 x {_cashOut.TwentyBill.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.TenBill > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$10 x {_cashOut.TenBill.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.FiveBill > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$5 x {_cashOut.FiveBill.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.TwoCoin > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$2 x {_cashOut.TwoCoin.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.OneCoin > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"$1 x {_cashOut.OneCoin.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.TwentyFiveCoin > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"25c x {_cashOut.TwentyFiveCoin.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.TenCoin > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"10c x {_cashOut.TenCoin.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                if (_cashOut.FiveCoin > 0)
                {
                    layout.Y += 16;
                    graphics.DrawString($"5c x {_cashOut.FiveCoin.ToString()}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
                }

                layout.Y += 20;
                // '0.##' keeps at most two decimals and drops trailing zeros. So 40.85 prints
                // '40.85', 40.5 prints '40.5' and 40 prints '40', and tiny double residues such as
                // 0.30000000000000004 print as '0.3'.
                graphics.DrawString($"Total: ${total.ToString("0.##")}", normalFont2, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });

                layout.Y += 15;

            }

            layout.Y += 10; 
            graphics.DrawString("-------------------------------", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Near, LineAlignment = StringAlignment.Near });
            layout.Y += 15;
            graphics.DrawString("------------------------------", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Far });

            layout.Y += 50;
            graphics.DrawString("__________________________", titleFonts, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
            
            layout.Y += positionY;
            
            graphics.DrawString($"SIGNATURE", normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });

            // CashoutDate is a string parsed with DateTime.Parse under the current culture. Text
            // it cannot parse throws, and an empty value skips the line.
            if(!string.IsNullOrEmpty(_cashOut.CashoutDate))
            {
                layout.Y += positionY;
                graphics.DrawString("Cashout Date: " + DateTime.Parse(_cashOut.CashoutDate).ToString("ddd MMM dd yyyy hh:mm tt"), normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
            }
           
            layout.Y += positionY;
            // The printing date is always the current local time.
            graphics.DrawString("Printing Date: " + DateTime.Now.ToString("ddd MMM dd yyyy hh:mm tt"), normalFont, brush, layout, new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center });
        }

        /// <summary>
        /// Gift card receipt: header then body, both passed a 20-unit base step, although most of
        /// their lines use fixed 30-unit steps.
        /// </summary>
        private void PrintGiftCardPage(object sender, PrintPageEventArgs e)
        {
            Rectangle layout = new Rectangle(10, 20, 275, 0);
            var graphics = e.Graphics;

            GenerateGiftHeader(ref graphics, ref layout, 20);

            GenerateGiftBody(ref graphics, ref layout, 20);

        }

        /// <summary>
        /// Logo, company name, website, address, locality, phone and terminal, all centred.
        /// </summary>
        private void GenerateGiftHeader(ref Graphics graphics, ref Rectangle layout, int positionY)
        {
           
                Font normalFont = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular);
                Font smallFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);

                SolidBrush brush = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                // print image
                PrintPictureStar(ref graphics, ref layout, ref positionY);

                // The company name is drawn at the Y the logo left, without a step.
                if (!string.IsNullOrEmpty(_giftCardDTO.CompanyName))
                {
                    graphics.DrawString(_giftCardDTO.CompanyName, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.WebSite))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_giftCardDTO.WebSite, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.Address))
                {
                    layout.Y += positionY;
                    graphics.DrawString(_giftCardDTO.Address, normalFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.City) ||
                    !string.IsNullOrEmpty(_giftCardDTO.Province) ||
                    !string.IsNullOrEmpty(_giftCardDTO.PostalCode))
                {
                    // The locality line appears if city, province or postal code is set; there is
                    // no country part.
                    layout.Y += 30;
                    graphics.DrawString($"{_giftCardDTO.City}, {_giftCardDTO.Province} {_giftCardDTO.PostalCode}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.Phone))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Phone: {_giftCardDTO.Phone}", smallFont, brush, layout, centerFormat);
                }

                // The terminal line always prints, even when TerminalId is empty.
                layout.Y += 30;
                graphics.DrawString($"Terminal: {_giftCardDTO.TerminalId}", smallFont, brush, layout, centerFormat);
           

        }

        private void GenerateGiftBody(ref Graphics graphics, ref Rectangle layout, int positionY)
        {
           
                Font normalFont = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular);
                Font smallFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
                Font fontStyle = new Font("Microsoft Sans Serif", 12.5f, FontStyle.Regular);

                Font descriptionFont = new Font("Microsoft Sans Serif", 18, FontStyle.Regular);

                SolidBrush brush = new SolidBrush(Color.Black);

                //align center
                StringFormat centerFormat = new StringFormat();
                centerFormat.Alignment = StringAlignment.Center;
                centerFormat.LineAlignment = StringAlignment.Center;

                layout.Y += 30;
                // The description is in 18 point, 30 below the header; the response text and code
                // follow 40 lower, joined by ' - '.
                graphics.DrawString(_giftCardDTO.TransactionDescription, descriptionFont, brush, layout, centerFormat);

                layout.Y += 40;
                graphics.DrawString($"{_giftCardDTO.ResponseText} - {_giftCardDTO.ResponseCode}", fontStyle, brush, layout, centerFormat);

                if (!string.IsNullOrEmpty(_giftCardDTO.CardDescription))
                {
                    layout.Y += 35;
                    graphics.DrawString($"Card Description: {_giftCardDTO.CardDescription}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.CardNumber))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Card #: {_giftCardDTO.CardNumber}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.CardStatus))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Card Status: {_giftCardDTO.CardStatus}", smallFont, brush, layout, centerFormat);
                }

                // Amounts print only when positive and are interpolated without a currency format.
                if (_giftCardDTO.TransactionAmount > 0)
                {
                    layout.Y += 30;
                    graphics.DrawString($"Transaction Amount: {_giftCardDTO.TransactionAmount}", smallFont, brush, layout, centerFormat);
                }

                if (_giftCardDTO.BenefitAmount > 0)
                {
                    layout.Y += 30;
                    graphics.DrawString($"Applied to Gift Card: {_giftCardDTO.BenefitAmount}", smallFont, brush, layout, centerFormat);
                }

                // RemainingBalance and BalanceDue are strings and print as given when not empty.
                if (!string.IsNullOrEmpty(_giftCardDTO.RemainingBalance))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Current Balance: {_giftCardDTO.RemainingBalance}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.BalanceDue))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Balance Due: {_giftCardDTO.BalanceDue}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.PromptText))
                {
                    layout.Y += 30;
                    graphics.DrawString(_giftCardDTO.PromptText, smallFont, brush, layout, centerFormat);
                }

                // The print time sits between the card details and the receipt text.
                layout.Y += 30;
                graphics.DrawString(DateTime.Now.ToString("ddd MMM dd yyyy hh:mm tt"), smallFont, brush, layout, centerFormat);

                if (!string.IsNullOrEmpty(_giftCardDTO.ReceiptText))
                {
                    layout.Y += 30;
                    graphics.DrawString(_giftCardDTO.ReceiptText, smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.ReferenceNumber))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Reference #: {_giftCardDTO.ReferenceNumber}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.BatchNumber))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Batch #: {_giftCardDTO.BatchNumber}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.CardHolderName))
                {
                    layout.Y += 30;
                    graphics.DrawString($"Thank you, {_giftCardDTO.CardHolderName}", smallFont, brush, layout, centerFormat);
                }

                if (!string.IsNullOrEmpty(_giftCardDTO.ReceiptText))
                {
                    layout.Y += 30;
                    graphics.DrawString(_giftCardDTO.ReceiptText, smallFont, brush, layout, centerFormat);
                }

                layout.Y += 30;
                // A rule of equals signs separates the receipt from the optional voucher text.
                graphics.DrawString("==========================", smallFont, brush, layout, centerFormat);
                
                if (!string.IsNullOrEmpty(_giftCardDTO.VoucherText))
                {
                    layout.Y += 30;
                    graphics.DrawString(_giftCardDTO.VoucherText, smallFont, brush, layout, centerFormat);
                }

                layout.Y += 30;
                // Always labelled CUSTOMER COPY; this slip has no merchant variant.
                graphics.DrawString("CUSTOMER COPY", smallFont, brush, layout, centerFormat);

        }

        /// <summary>
        /// Paystone gift card receipt: header then body on the same layout rectangle with a 20-unit
        /// base step.
        /// </summary>
        private void PrintPaystoneGiftCardPage(object sender, PrintPageEventArgs e)
        {
            Rectangle layout = new Rectangle(10, 20, 275, 0);
            var graphics = e.Graphics;

            GeneratePaystoneGiftHeader(ref graphics, ref layout, 20);

            GeneratePaystoneGiftBody(ref graphics, ref layout, 20);

        }

        /// <summary>
        /// Same as the gift card header but without the terminal line.
        /// </summary>
        private void GeneratePaystoneGiftHeader(ref Graphics graphics, ref Rectangle layout, int positionY)
        {

            Font normalFont = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular);
            Font smallFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);

            SolidBrush brush = new SolidBrush(Color.Black);

            //align center
            StringFormat centerFormat = new StringFormat();
            centerFormat.Alignment = StringAlignment.Center;
            centerFormat.LineAlignment = StringAlignment.Center;

            // print image
            PrintPictureStar(ref graphics, ref layout, ref positionY);

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.CompanyName))
            {
                graphics.DrawString(_paystoneGiftCardDTO.CompanyName, normalFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.WebSite))
            {
                layout.Y += positionY;
                graphics.DrawString(_paystoneGiftCardDTO.WebSite, normalFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.Address))
            {
                layout.Y += positionY;
                graphics.DrawString(_paystoneGiftCardDTO.Address, normalFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.City) ||
                !string.IsNullOrEmpty(_paystoneGiftCardDTO.Province) ||
                !string.IsNullOrEmpty(_paystoneGiftCardDTO.PostalCode))
            {
                layout.Y += 30;
                graphics.DrawString($"{_paystoneGiftCardDTO.City}, {_paystoneGiftCardDTO.Province} {_paystoneGiftCardDTO.PostalCode}", smallFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.Phone))
            {
                layout.Y += 30;
                graphics.DrawString($"Phone: {_paystoneGiftCardDTO.Phone}", smallFont, brush, layout, centerFormat);
            }
        }

        /// <summary>
        /// Lists the workstation, employee, invoice, card and transaction details when present. It
        /// then always prints the balance info and available balance, each 30 units apart.
        /// </summary>
        private void GeneratePaystoneGiftBody(ref Graphics graphics, ref Rectangle layout, int positionY)
        {
            Font normalFont = new Font("Microsoft Sans Serif", 11.5f, FontStyle.Regular);
            Font smallFont = new Font("Microsoft Sans Serif", 10, FontStyle.Regular);
            Font fontStyle = new Font("Microsoft Sans Serif", 12.5f, FontStyle.Regular);

            Font descriptionFont = new Font("Microsoft Sans Serif", 18, FontStyle.Regular);

            SolidBrush brush = new SolidBrush(Color.Black);

            //align center
            StringFormat centerFormat = new StringFormat();
            centerFormat.Alignment = StringAlignment.Center;
            centerFormat.LineAlignment = StringAlignment.Center;

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.WorkStationNumber))
            {
                layout.Y += 35;
                graphics.DrawString($"WorkStation Number: {_paystoneGiftCardDTO.WorkStationNumber}", smallFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.EmployeeNumber))
            {
                layout.Y += 30;
                graphics.DrawString($"Employee Number: {_paystoneGiftCardDTO.EmployeeNumber}", smallFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.InvoiceNumber))
            {

                layout.Y += 30;
                graphics.DrawString($"Invoice Number: {_paystoneGiftCardDTO.InvoiceNumber}", smallFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.CardNumber))
            {
                layout.Y += 30;
                graphics.DrawString($"Gift Card Number: {_paystoneGiftCardDTO.CardNumber}", smallFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.TransactionType))
            {
                layout.Y += 30;
                graphics.DrawString($"Transaction Type: {_paystoneGiftCardDTO.TransactionType}", smallFont, brush, layout, centerFormat);
            }

            // Amount prints only when positive, without currency formatting.
            if (_paystoneGiftCardDTO.Amount > 0)
            {
                layout.Y += 30;
                graphics.DrawString($"Transaction Amount: {_paystoneGiftCardDTO.Amount}", smallFont, brush, layout, centerFormat);
            }

            if (!string.IsNullOrEmpty(_paystoneGiftCardDTO.TransactionNumber))
            {
                layout.Y += 30;
                graphics.DrawString($"Transaction Number: {_paystoneGiftCardDTO.TransactionNumber}", smallFont, brush, layout, centerFormat);
            }

            // The balance lines are unconditional, so empty values still print their captions.
            layout.Y += 30;
            graphics.DrawString($"Balance Info: {_paystoneGiftCardDTO.BalanceInfo}", smallFont, brush, layout, centerFormat);

            layout.Y += 30;
            graphics.DrawString($"Available Balance: {_paystoneGiftCardDTO.AvailableDollars}", smallFont, brush, layout, centerFormat);
        }


        #endregion
    }
}
