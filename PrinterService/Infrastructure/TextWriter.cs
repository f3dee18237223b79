/*
 * Builds a receipt as plain text and prints it as one image. Each Append pads its string into a
 * 40-character line layout according to the current alignment and tab rule and adds it to _sb;
 * line breaks come only from AppendLineFeed. BeginDocument clears that buffer, and AppendCutPaper
 * renders the whole buffer into a 576-pixel-wide bitmap, appends it to the Star command builder
 * and then adds the cut. Logos skip the text buffer and go straight to the builder, so they print
 * ahead of any text that has not yet been rendered by a cut.
 */
using System.Drawing;
using System.IO;
using System.Text;
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;
using System;
using System.Drawing.Drawing2D;

namespace PrinterService.Infrastructure
{
    public class TextWriter : IReceiptWriter, IDisposable
    {
        private bool _emphasis;
        private FontStyleType _fontStyle;
        private int _lineSpace;
        /// <summary>
        /// This is the width of the virtual text line in characters, used for alignment and tab
        /// spacing; it is separate from the 576-pixel image width.
        /// </summary>
        private const int LineWidth = 40;
        private readonly ICommandBuilder _commandBuilder;
        /// <summary>
        /// The buffer is public and persists across documents, and only BeginDocument empties it.
        /// </summary>
        public StringBuilder _sb = new StringBuilder();
        private AlignmentPosition _align = AlignmentPosition.Left;
        private int _multiWidth = 1;
        private int _multiHeight = 1;
     
        public TextWriter(ICommandBuilder commandBuilder)
        {
            _commandBuilder = commandBuilder;
          
        }
        
        public void Append(string text)
        {
            // Alignment applies to each appended piece rather than to whole lines, so a centered
            // piece needs to be appended on a line of its own.
            string alignedText = ApplyAlignment(text);
            _sb.Append(alignedText);
        }

        public void Append(byte[] data)
        {
   
            // Bytes are read here as UTF-8 text, unlike CommandWriter, which sends them raw.
            string alignedText = ApplyAlignment(Encoding.UTF8.GetString(data));
            _sb.Append(alignedText);
        }

        public void AppendAlignment(AlignmentPosition alignment)
        {
            _align = alignment;
        }

        public void AppendCutPaper()
        {
            // The PNG stream has to stay open while the Bitmap built from it is in use, which the
            // nested using blocks ensure.
            using (var stream = CreateBitmap(_sb.ToString()))
            {

                using (var image = new Bitmap(stream))
                {
                    // The text image goes to the builder before the cut. The buffer is not cleared
                    // here, so a second cut without BeginDocument renders the earlier text again.
                    _commandBuilder.AppendBitmap(image, false, BitmapConverterRotation.Normal);
                }
            }
            _commandBuilder.AppendCutPaper(CutPaperAction.PartialCutWithFeed);

        }

        public void AppendEmphasis(bool on)
        {
            _emphasis = on;
        }

        public void AppendFontStyle(FontStyleType style)
        {
            _fontStyle = style;
        }

        public void AppendHorizontalTabPosition(int[] position)
        {
        }

        public void AppendLineFeed()
        {
            _sb.Append("\n");
        }

        public void AppendLineSpace(int position)
        {
            _lineSpace = position;
        }

        public void AppendMultiple(int width, int height)
        {
            _multiWidth = width;
            _multiHeight = height;
        }
        public void AppendPeripheral()
        {
            _commandBuilder.AppendPeripheral(PeripheralChannel.No1);
        }

        public void BeginDocument()
        {
            _commandBuilder.BeginDocument();
            // Clearing the buffer here keeps text from a previous document out of this one.
            _sb.Clear();
        }

        public void Dispose()
        {
        }

        public void EndDocument()
        {
            _commandBuilder.EndDocument();
        }
     


        private int Center(string text)
        {
            int len = text.Length;
            // Returns a width for a right-aligned format that leaves about half the free space on
            // the left. For example, a 10-character text gives (40-10)/2+10 = 25, so 15 spaces
            // come before it; a 50-character text gives 45, which is shorter than the text, so no
            // padding is added.
            return (LineWidth - len) / 2 + len;
        }

        private int Right(string text)
        {
            // Right alignment pads every text to 40 characters, and longer texts are left
            // unchanged.
            return LineWidth;
        }

        private string ApplyAlignment(string text)
        {
            // เว้น Tab
            if (text.Contains("\t"))
                text = AlignTabs(text);

            switch (_align)
            {
                case AlignmentPosition.Center:
                    // The inner Format builds a pattern such as {0,25}, and the outer one applies
                    // it, right-aligning the text in that width.
                    return string.Format(string.Format("{{0,{0}}}", Center(text)), text);

                case AlignmentPosition.Right:
                    return string.Format(string.Format("{{0,{0}}}", Right(text)), text);

                default:
                    return text;
            }
        }

        private string AlignTabs(string text)
        {
            // Only the first tab splits the text, and any later tabs stay in the right part. For
            // example, Total\t12.50 becomes Total, 30 spaces and 12.50, filling 40 characters;
            // when the two sides together reach 40 or more, a single space separates them. Without
            // a tab the result is empty, which is why the caller checks for a tab first.
            int pos = text.IndexOf('\t');
            string result = string.Empty;
            if (pos >= 0)
            {
                string left = text.Substring(0, pos);
                string right = text.Substring(pos + 1);

                int spaces = LineWidth - left.Length - right.Length;
                if (spaces < 1) spaces = 1;

                result = left + new string(' ', spaces) + right;
            }
           
            return result;
        }

        private Stream CreateBitmap(string text)
        {
            // ===== สร้าง Graphics ชั่วคราวเพื่อวัดความสูง =====
            SizeF measuredSize;
            using (Bitmap tempBmp = new Bitmap(1, 1))
            {
                using (Graphics tempGraphics = Graphics.FromImage(tempBmp))
                {
                    using (Font tempFont = new Font("MS Gothic", 25, FontStyle.Regular, GraphicsUnit.Pixel))
                    {
                        tempGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                        // ขนาดพิมพ์ 576px กว้าง และสูงไม่จำกัด
                        RectangleF layout = new RectangleF(0, 0, 576, float.MaxValue);
                        // Measuring against a 576-pixel width with unlimited height gives the
                        // wrapped height of the whole text, using the same font and hint as the
                        // drawing step.
                        measuredSize = tempGraphics.MeasureString(text, tempFont, layout.Size);
                    }
                }
            }

            // กำหนดความสูง Bitmap ให้พอดีกับข้อความ
            int actualHeight = (int)Math.Ceiling(measuredSize.Height);
            if (actualHeight <= 0) actualHeight = 1; // กันเนื้อหาว่างเกินไป

            // ===== สร้าง Bitmap จริง =====
            using (Bitmap bmp = new Bitmap(576, actualHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb))
            {
                using (Graphics graphics = Graphics.FromImage(bmp))
                {
                    using (Font font = new Font("MS Gothic", 25, FontStyle.Regular, GraphicsUnit.Pixel))
                    {
                        using (SolidBrush brush = new SolidBrush(Color.Black))
                        {
                            graphics.Clear(Color.White);
                            graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SingleBitPerPixelGridFit;

                            RectangleF layoutRect = new RectangleF(0, 0, 576, actualHeight);

                            graphics.DrawString(text, font, brush, layoutRect);
                        }
                    }
                }

                // The stream is returned at position 0 and is owned by the caller; the bitmap
                // itself is disposed once the PNG bytes are saved.
                MemoryStream ms = new MemoryStream();
                bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                ms.Position = 0;
                return ms;
            }
        }
        public void AppendBitmap(string path, bool diffusion)
        {
            // Logos here are capped at 400 pixels wide and centered on a canvas of the full
            // printer width.
            using (Bitmap logo = LoadLogoForPrinter(path, 400))
            {
                _commandBuilder.AppendBitmapWithAlignment(logo, diffusion, AlignmentPosition.Center);
            }
        }
        private Bitmap LoadLogoForPrinter(string logoPath, int targetWidth = 576)
        {
            int PRINTER_WIDTH = 576; // 80mm printer pixel width

            // 1. โหลดรูปเดิม
            Bitmap original = new Bitmap(logoPath);

            // 2. คำนวณขนาดใหม่ (center image)
            int finalWidth = Math.Min(targetWidth, PRINTER_WIDTH);
            // The scale never exceeds 1, and the target is capped at the 576-pixel printer width.
            // For example, an 800x200 logo with a target of 400 becomes 400x100 drawn at x = 88,
            // and a 300-pixel-wide logo keeps its size and is drawn at x = 138.
            float ratio = Math.Min(1.0f, (float)finalWidth / original.Width);

            int newWidth = (int)(original.Width * ratio);
            int newHeight = (int)(original.Height * ratio);

            // 3. สร้าง bitmap ใหม่ โดยบังคับความกว้าง = 576 (เพื่อคงคุณภาพ printer)
            Bitmap final = new Bitmap(PRINTER_WIDTH, newHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(final))
            {
                g.Clear(Color.White);

                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                // Center horizontal
                int destX = (PRINTER_WIDTH - newWidth) / 2;
                int destY = 0; // วางบนสุด

                // วาด
                g.DrawImage(original, destX, destY, newWidth, newHeight);
            }

            // Only the full-width canvas outlives the call, and the caller disposes it.
            original.Dispose();

            return final;
        }

    }
}
