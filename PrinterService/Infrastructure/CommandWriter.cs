/*
 * Adapts the receipt writer interface to a Star command builder, so each call appends printer
 * commands directly instead of building text. Both Append overloads select code page 858 before
 * their bytes, and strings are encoded with the IBM 858 encoding so the bytes match that page.
 * AppendBitmap loads an image file, scales it down to at most 300 pixels wide on a white
 * background and appends it centered. The builder is owned by the caller, and Dispose releases
 * nothing.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Text;
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;

namespace PrinterService.Infrastructure
{
    public class CommandWriter : IReceiptWriter, IDisposable
    {
        private readonly ICommandBuilder _commandBuilder;

        public CommandWriter(ICommandBuilder commandBuilder)
        {
            _commandBuilder = commandBuilder;
        }

        public void BeginDocument()
        {
            _commandBuilder.BeginDocument();
        }

        public void AppendCutPaper()
        {
            // Every cut is a partial cut with feed.
            _commandBuilder.AppendCutPaper(CutPaperAction.PartialCutWithFeed);
        }

        public void Dispose()
        {
        }

        public void EndDocument()
        {
            _commandBuilder.EndDocument();
        }

        public void AppendAlignment(AlignmentPosition alignment)
        {
            _commandBuilder.AppendAlignment(alignment);
        }

        public void AppendEmphasis(bool on)
        {
            _commandBuilder.AppendEmphasis(on);
        }

        public void AppendFontStyle(FontStyleType style)
        {
            _commandBuilder.AppendFontStyle(style);
        }

        public void Append(string text)
        {
            // The code page command is emitted before every string rather than once per document,
            // so the output carries one such command per Append.
            _commandBuilder.AppendCodePage(CodePageType.CP858);

            // Characters that the 858 encoding cannot represent are replaced by the encoding's
            // fallback character instead of raising an error.
            _commandBuilder.Append(Encoding.GetEncoding("ibm00858").GetBytes(text));
        }

        public void AppendLineFeed()
        {
            _commandBuilder.AppendLineFeed();
        }

        public void AppendMultiple(int width, int height)
        {
            _commandBuilder.AppendMultiple(width, height);
        }

        public void AppendPeripheral()
        {
            // Peripheral channel 1 is always the target.
            _commandBuilder.AppendPeripheral(PeripheralChannel.No1);
        }

        public void Append(byte[] data)
        {
            // 2. คำสั่ง Code Page 858
            _commandBuilder.AppendCodePage(CodePageType.CP858);

            // 3. พิมพ์ข้อมูล
            _commandBuilder.Append(data);
        }

        public void AppendHorizontalTabPosition(int[] position)
        {
            _commandBuilder.AppendHorizontalTabPosition(position);
        }

        public void AppendLineSpace(int position)
        {
            _commandBuilder.AppendLineSpace(position);
        }

        public void AppendBitmap(string path, bool diffusion)
        {
            // The scaled bitmap is disposed after the builder has consumed it, and the 300 passed
            // here overrides the loader's default of 576.
            using (Bitmap logo = LoadLogoForPrinter(path, 300))
            {
                _commandBuilder.AppendBitmapWithAlignment(logo, diffusion, AlignmentPosition.Center);
            }
        }

        private Bitmap LoadLogoForPrinter(string logoPath, int targetWidth = 576)
        {
            // 1. โหลดภาพต้นฉบับ
            Bitmap originalBmp = new Bitmap(logoPath);

            // 2. คำนวณอัตราส่วนการย่อให้พอดีกับความกว้างที่กำหนด
            float ratio = Math.Min(1.0f, (float)targetWidth / originalBmp.Width);
            // The scale factor never exceeds 1, so small images keep their size. For example, a
            // 600x150 logo gives a ratio of 0.5 and a 300x75 bitmap, while a 200x80 logo stays
            // 200x80.
            int newWidth = (int)(originalBmp.Width * ratio);
            int newHeight = (int)(originalBmp.Height * ratio);

            // 3. สร้าง Bitmap ตามขนาดที่ย่อแล้ว
            // ใช้ PixelFormat.Format32bppArgb เพื่อการคุม Alpha channel (ความโปร่งใส)
            Bitmap resizedBmp = new Bitmap(newWidth, newHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (Graphics g = Graphics.FromImage(resizedBmp))
            {
                // --- จุดสำคัญ: เตรียมพื้นหลัง ---
                // ถ้า PNG มีส่วนโปร่งใส เราต้องเติมสีขาวตรงนั้นก่อน
                g.Clear(Color.White);

                // 4. คุณภาพการวาด
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;

                g.DrawImage(originalBmp, 0, 0, newWidth, newHeight);
            }

            // The source is disposed once it has been drawn, so only the resized copy outlives the
            // call, and the caller owns it.
            originalBmp.Dispose();
            return resizedBmp;
        }
    }
}
