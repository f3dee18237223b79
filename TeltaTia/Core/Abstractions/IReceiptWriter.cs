/*
 * Declares a disposable writer for receipt printer commands, with alignment and font style typed
 * by the StarIOExtension enums, and text taken either as strings or raw bytes.
 */
using StarMicronics.StarIOExtension;
using System;

namespace TeltaTia.Core.Abstractions
{
    public interface IReceiptWriter : IDisposable
    {
        void BeginDocument();
        void EndDocument();
        void AppendAlignment(AlignmentPosition alignment);
        void AppendFontStyle(FontStyleType style);
        void AppendEmphasis(bool on);
        void Append(string text);
        void Append(byte[] data);
        void AppendLineFeed();
        void AppendCutPaper();
        void AppendMultiple(int width, int height);
        void AppendPeripheral();
        /// <summary>
        /// Takes an array, so several tab stops can be passed in one call.
        /// </summary>
        void AppendHorizontalTabPosition(int[] position);
        void AppendLineSpace(int position);
        void AppendBitmap(string path, bool diffusion);
    }
}
