// Stands in for the ESCPOS_NET library (not served by NuGet here): a network ESC/POS printer over TCP,
// its automatic status back, and the EPSON command emitter, with only the members PrinterService calls.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace ESCPOS_NET
{
    public class PrinterStatusEventArgs : EventArgs
    {
        public bool? IsPrinterOnline { get; set; }
        public bool? IsCashDrawerOpen { get; set; }
        public bool? IsCoverOpen { get; set; }
        public bool? IsPaperOut { get; set; }
    }

    public abstract class BasePrinter : IDisposable
    {
        protected Stream Stream;

        /// <summary>
        /// This stub never updates Status, so its fields stay null; in ESCPOS_NET it holds the last
        /// status the printer sent.
        /// </summary>
        public PrinterStatusEventArgs Status { get; } = new PrinterStatusEventArgs();

        private EventHandler _statusChanged;

        // The status back is read from the first handler on, so that none is missed.
        public event EventHandler StatusChanged
        {
            add
            {
                bool first = _statusChanged == null;
                _statusChanged += value;
                if (first)
                {
                    new Thread(ReadStatus) { IsBackground = true }.Start();
                }
            }
            remove { _statusChanged -= value; }
        }

        // The connection is made when the printer is created, so each handler is told at once.
        public event EventHandler Connected
        {
            add { value(this, EventArgs.Empty); }
            remove { }
        }

        public void Write(params byte[][] arrays)
        {
            lock (Stream)
            {
                foreach (var bytes in arrays)
                {
                    Stream.Write(bytes, 0, bytes.Length);
                }
                Stream.Flush();
            }
        }

        // Automatic status back: 4 bytes a status (ESC/POS GS a n).
        private void ReadStatus()
        {
            var reader = new BinaryReader(Stream);
            byte[] status;
            try
            {
                while ((status = reader.ReadBytes(4)).Length == 4)
                {
                    _statusChanged?.Invoke(this, new PrinterStatusEventArgs
                    {
                        IsCashDrawerOpen = (status[0] & 0x04) == 0,
                        IsPrinterOnline = (status[0] & 0x08) == 0,
                        IsCoverOpen = (status[0] & 0x20) != 0,
                        IsPaperOut = (status[2] & 0x0C) != 0
                    });
                }
            }
            catch (Exception)
            {
                // the connection was closed
            }
        }

        public virtual void Dispose()
        {
            Stream.Dispose();
        }
    }

    public class NetworkPrinterSettings
    {
        public string ConnectionString { get; set; }
    }

    public class NetworkPrinter : BasePrinter
    {
        private readonly TcpClient _client;

        public NetworkPrinter(NetworkPrinterSettings settings)
        {
            var hostPort = settings.ConnectionString.Split(':');
            _client = new TcpClient(hostPort[0], int.Parse(hostPort[1]));
            Stream = _client.GetStream();
        }

        public override void Dispose()
        {
            base.Dispose();
            _client.Close();
        }
    }
}

namespace ESCPOS_NET.Emitters
{
    public enum CodePage
    {
        PC858_EURO = 19
    }

    public interface ICommandEmitter
    {
        byte[] Initialize();
        byte[] Enable();
        byte[] EnableAutomaticStatusBack();
        byte[] CodePage(CodePage codePage);
        byte[] CashDrawerOpenPin2(int pulseOnTime, int pulseOffTime);
    }

    public class EPSON : ICommandEmitter
    {
        public byte[] Initialize() => new byte[] { 0x1B, 0x40 };

        public byte[] Enable() => new byte[] { 0x1B, 0x3D, 1 };

        public byte[] EnableAutomaticStatusBack() => new byte[] { 0x1D, 0x61, 0xFF };

        public byte[] CodePage(CodePage codePage) => new byte[] { 0x1B, 0x74, (byte)codePage };

        // ESC p m t1 t2: pulse times in units of 2 ms.
        public byte[] CashDrawerOpenPin2(int pulseOnTime, int pulseOffTime) =>
            new byte[] { 0x1B, 0x70, 0, (byte)(pulseOnTime / 2), (byte)(pulseOffTime / 2) };
    }
}
