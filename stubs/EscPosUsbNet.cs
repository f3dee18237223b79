// Stands in for the ESC-POS-USB-NET library (not served by NuGet here): the printer that collects the
// ESC/POS commands appended to it, with only the member PrinterService calls.
using System.IO;

namespace ESC_POS_USB_NET.Printer
{
    public class Printer
    {
        private readonly MemoryStream _buffer = new MemoryStream();

        /// <summary>
        /// Only buffers; the library's Printer sends its buffer on PrintDocument.
        /// </summary>
        public void Append(byte[] value)
        {
            _buffer.Write(value, 0, value.Length);
        }
    }
}
