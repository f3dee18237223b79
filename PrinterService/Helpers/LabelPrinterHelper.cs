/*
 * Draws product labels and Code 128 barcodes into a white bitmap at three times label size, then
 * sends that bitmap as one page to the OS printer named in the settings. Each public method hands
 * Print a drawing callback. Print owns the bitmap, the scale transform and the PrintDocument, and
 * it runs the callback before printing, so callers draw in label units. A double label stacks two
 * copies on a page twice as tall.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using PrinterService.Core.Abstractions;
using TeltaTia.Core.Abstractions;
using ZenviVio.Core.Demo.DTO;
using ZXing;
using ZXing.Common;

namespace PrinterService.Helpers
{
    /// <summary>
    /// Prints product labels and barcodes on the OS printer named by the LabelPrinter setting.
    /// </summary>
    public class LabelPrinterHelper : ILabelPrinterHelper
    {
        // One label: 2.25 x 1.25 inches, in hundredths of an inch.
        private const int LabelWidth = 225;
        private const int LabelHeight = 125;

        private readonly IApplicationSettings _applicationSettings;
        /// <summary>
        /// Shared by every DrawString so that text is centred both ways inside its rectangle.
        /// </summary>
        private readonly StringFormat _centerFormat = new StringFormat() { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
        /// <summary>
        /// Sizes are in label units: under Print's threefold scale the 22-pixel price font renders
        /// 66 bitmap pixels tall.
        /// </summary>
        private readonly Font _barcodeFont = new Font("Microsoft Sans Serif", 12, FontStyle.Regular, GraphicsUnit.Pixel);
        private readonly Font _nameFont = new Font("Microsoft Sans Serif", 14, FontStyle.Regular, GraphicsUnit.Pixel);
        private readonly Font _priceFont = new Font("Microsoft Sans Serif", 22, FontStyle.Bold, GraphicsUnit.Pixel);

        public LabelPrinterHelper(IApplicationSettings applicationSettings)
        {
            _applicationSettings = applicationSettings;
        }

        public void PrintLabel(ProductLabelDTO productLabelDTO)
        {
            Print(1, graphics => DrawLabel(graphics, productLabelDTO, 0));
        }

        public void PrintDoubleLabel(ProductLabelDTO productLabelDTO)
        {
            Print(2, graphics =>
            {
                DrawLabel(graphics, productLabelDTO, 0);
                // The second copy starts one label height (125) lower, which fits the page of 250
                // that Print builds for labels = 2.
                DrawLabel(graphics, productLabelDTO, LabelHeight);
            });
        }

        public void PrintProductBarcode(ProductBarcodeDTO productBarcodeDTO)
        {
            // Width 225 - 20 = 205 leaves 10 units on each side, matching the x offset of 10 used
            // below. Height 75 keeps the bars above the name box, which starts at y 85.
            var barcodeWriter = new BarcodeWriter
            {
                Format = BarcodeFormat.CODE_128,
                Options = new EncodingOptions { Width = LabelWidth - 20, Height = 75 }
            };
            // The barcode is only read inside the callback, which Print runs before this using
            // disposes it.
            using (Bitmap barcode = barcodeWriter.Write(productBarcodeDTO.Value))
            {
                Print(1, graphics =>
                {
                    // Drawn at its pixel size in scaled units, so a 205 x 75 barcode covers 615 x
                    // 225 picture pixels.
                    graphics.DrawImage(barcode, 10, 5, barcode.Width, barcode.Height);
                    graphics.DrawString(productBarcodeDTO.ProductName, _barcodeFont, Brushes.Black, new RectangleF(10, 85, LabelWidth - 20, 35), _centerFormat);
                });
            }
        }

        private void DrawLabel(Graphics graphics, ProductLabelDTO productLabelDTO, int top)
        {
            // The name box spans top+10 to top+70 and the price box top+70 to top+115, both 205
            // wide from x 10.
            graphics.DrawString(productLabelDTO.ProductName, _nameFont, Brushes.Black, new RectangleF(10, top + 10, LabelWidth - 20, 60), _centerFormat);
            // N2 uses the current culture's separators; under en-US, 1234.5 prints as $1,234.50.
            graphics.DrawString($"${productLabelDTO.Price.ToString("N2")}", _priceFont, Brushes.Black, new RectangleF(10, top + 70, LabelWidth - 20, 45), _centerFormat);
        }

        /// <summary>
        /// Draws the labels on a picture of 300 dots an inch, then prints the picture.
        /// </summary>
        private void Print(int labels, Action<Graphics> drawLabels)
        {
            // 225 x 3 by 125 x 3 per label: 675 x 375 for one label, 675 x 750 for a double.
            using (var picture = new Bitmap(LabelWidth * 3, LabelHeight * labels * 3))
            using (var printDocument = new PrintDocument())
            {
                using (Graphics graphics = Graphics.FromImage(picture))
                {
                    graphics.Clear(Color.White);
                    // Nearest neighbour keeps the barcode's bar edges hard when the image is
                    // scaled up.
                    graphics.InterpolationMode = InterpolationMode.NearestNeighbor;
                    graphics.ScaleTransform(3, 3);
                    drawLabels(graphics);
                }
                printDocument.PrinterSettings.PrinterName = _applicationSettings.LabelPrinter;
                // PaperSize takes hundredths of an inch, so the page is exactly one label, or two
                // stacked.
                printDocument.DefaultPageSettings.PaperSize = new PaperSize("Product Label", LabelWidth, LabelHeight * labels);
                printDocument.DefaultPageSettings.Margins = new Margins(0, 0, 0, 0);
                // Squeezes the threefold picture back into the label-sized rectangle.
                printDocument.PrintPage += (sender, e) => e.Graphics.DrawImage(picture, 0, 0, LabelWidth, LabelHeight * labels);
                // Print runs PrintPage before it returns, so picture is still alive when the
                // handler reads it.
                printDocument.Print();
            }
        }
    }
}
