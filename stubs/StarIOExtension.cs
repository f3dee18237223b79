// Stands in for the Star Micronics StarIOExtension SDK (not served by NuGet here): the command builder, which
// writes every call as ESC/POS bytes (bitmaps as raster images) whatever the emulation, and the enums used.
using System.Drawing;
using System.IO;

namespace StarMicronics.StarIOExtension
{
    /// <summary>
    /// Only three emulations are listed in this stub, while the SDK names more, such as StarLine.
    /// </summary>
    public enum Emulation
    {
        StarPRNT,
        StarGraphic,
        EscPos
    }

    public enum AlignmentPosition
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public enum FontStyleType
    {
        A = 0,
        B = 1
    }

    /// <summary>
    /// Only one cut is defined in this stub, while the SDK also offers full cuts and cuts without a
    /// paper feed.
    /// </summary>
    public enum CutPaperAction
    {
        PartialCutWithFeed = 66
    }

    /// <summary>
    /// Only one code page is defined in this stub, while the SDK lists many.
    /// </summary>
    public enum CodePageType
    {
        CP858 = 19
    }

    /// <summary>
    /// Only the first drawer channel is defined in this stub, while the SDK also has No2.
    /// </summary>
    public enum PeripheralChannel
    {
        No1 = 0
    }

    public enum BitmapConverterRotation
    {
        Normal
    }

    public interface ICommandBuilder
    {
        byte[] Commands { get; }
        void BeginDocument();
        void EndDocument();
        void Append(byte[] data);
        void AppendAlignment(AlignmentPosition position);
        void AppendEmphasis(bool enable);
        void AppendFontStyle(FontStyleType type);
        void AppendCodePage(CodePageType type);
        void AppendLineFeed();
        void AppendMultiple(int width, int height);
        void AppendLineSpace(int lineSpace);
        void AppendHorizontalTabPosition(int[] positions);
        void AppendPeripheral(PeripheralChannel channel);
        void AppendCutPaper(CutPaperAction action);
        void AppendBitmap(Bitmap image, bool diffusion, BitmapConverterRotation rotation);
        void AppendBitmapWithAlignment(Bitmap image, bool diffusion, AlignmentPosition position);
    }

    public static class StarIoExt
    {
        public static ICommandBuilder CreateCommandBuilder(Emulation emulation)
        {
            return new EscPosCommandBuilder();
        }
    }

    internal class EscPosCommandBuilder : ICommandBuilder
    {
        private readonly MemoryStream _commands = new MemoryStream();

        public byte[] Commands => _commands.ToArray();

        public void Append(byte[] data) => _commands.Write(data, 0, data.Length);

        // ESC @: initialize; the document has no closing command.
        public void BeginDocument() => Append(new byte[] { 0x1B, 0x40 });

        public void EndDocument()
        {
        }

        public void AppendAlignment(AlignmentPosition position) => Append(new byte[] { 0x1B, 0x61, (byte)position });

        public void AppendEmphasis(bool enable) => Append(new byte[] { 0x1B, 0x45, (byte)(enable ? 1 : 0) });

        public void AppendFontStyle(FontStyleType type) => Append(new byte[] { 0x1B, 0x4D, (byte)type });

        public void AppendCodePage(CodePageType type) => Append(new byte[] { 0x1B, 0x74, (byte)type });

        public void AppendLineFeed() => Append(new byte[] { 0x0A });

        // GS !: width and height multiples 1 to 8; 0 gives the normal size.
        public void AppendMultiple(int width, int height) =>
            Append(new byte[] { 0x1D, 0x21, (byte)(((System.Math.Max(width, 1) - 1) << 4) | (System.Math.Max(height, 1) - 1)) });

        public void AppendLineSpace(int lineSpace) => Append(new byte[] { 0x1B, 0x33, (byte)lineSpace });

        public void AppendHorizontalTabPosition(int[] positions)
        {
            Append(new byte[] { 0x1B, 0x44 });
            foreach (int position in positions)
            {
                Append(new byte[] { (byte)position });
            }
            Append(new byte[] { 0 });
        }

        // ESC p m t1 t2: drawer kick on connector pin m, 50 ms on, 500 ms off.
        public void AppendPeripheral(PeripheralChannel channel) => Append(new byte[] { 0x1B, 0x70, (byte)channel, 25, 250 });

        public void AppendCutPaper(CutPaperAction action) => Append(new byte[] { 0x1D, 0x56, (byte)action, 0 });

        public void AppendBitmapWithAlignment(Bitmap image, bool diffusion, AlignmentPosition position)
        {
            AppendAlignment(position);
            AppendBitmap(image, diffusion, BitmapConverterRotation.Normal);
        }

        // GS v 0: a raster image, one bit a dot; with diffusion the grey levels are dithered (Floyd-Steinberg).
        public void AppendBitmap(Bitmap image, bool diffusion, BitmapConverterRotation rotation)
        {
            int width = image.Width, height = image.Height, bytesPerRow = (width + 7) / 8;
            var light = new float[width, height];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    Color pixel = image.GetPixel(x, y);
                    light[x, y] = pixel.R * 0.299f + pixel.G * 0.587f + pixel.B * 0.114f;
                }
            }
            Append(new byte[] { 0x1D, 0x76, 0x30, 0, (byte)bytesPerRow, (byte)(bytesPerRow >> 8), (byte)height, (byte)(height >> 8) });
            for (int y = 0; y < height; y++)
            {
                var row = new byte[bytesPerRow];
                for (int x = 0; x < width; x++)
                {
                    bool black = light[x, y] < 128;
                    if (black)
                    {
                        row[x / 8] |= (byte)(0x80 >> (x % 8));
                    }
                    if (diffusion)
                    {
                        float error = light[x, y] - (black ? 0 : 255);
                        if (x + 1 < width) light[x + 1, y] += error * 7 / 16;
                        if (y + 1 < height)
                        {
                            if (x > 0) light[x - 1, y + 1] += error * 3 / 16;
                            light[x, y + 1] += error * 5 / 16;
                            if (x + 1 < width) light[x + 1, y + 1] += error / 16;
                        }
                    }
                }
                Append(row);
            }
        }
    }
}
