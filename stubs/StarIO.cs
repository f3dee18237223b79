// Stands in for the Star Micronics StarIO SDK (not served by NuGet here): a port to a Star printer, here a TCP
// connection to port 9100 for a `TCP:host` port name, and the printer status read back through it.
using System;
using System.IO;
using System.Net.Sockets;

namespace StarMicronics.StarIO
{
    public class PortException : Exception
    {
        public PortException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Only the Offline flag is read in this stub, while the SDK's status also reports cover, paper
    /// and other printer states.
    /// </summary>
    public class StarPrinterStatus
    {
        public bool Offline { get; set; }
    }

    public interface IPort
    {
        uint WritePort(byte[] writeBuffer, uint offset, uint size);
        StarPrinterStatus GetParsedStatus();
        StarPrinterStatus BeginCheckedBlock();
        StarPrinterStatus EndCheckedBlock();
    }

    public class Factory
    {
        public static Factory I { get; } = new Factory();

        public IPort GetPort(string portName, string portSettings, int timeoutMillis)
        {
            if (!portName.StartsWith("TCP:", StringComparison.OrdinalIgnoreCase))
            {
                throw new PortException("Only TCP ports are supported: " + portName, null);
            }
            return new TcpPort(portName.Substring(4), timeoutMillis);
        }

        public void ReleasePort(IPort port)
        {
            ((TcpPort)port)?.Close();
        }
    }

    internal class TcpPort : IPort
    {
        private readonly TcpClient _client = new TcpClient();
        private readonly NetworkStream _stream;

        public TcpPort(string host, int timeoutMillis)
        {
            try
            {
                if (!_client.ConnectAsync(host, 9100).Wait(timeoutMillis))
                {
                    throw new TimeoutException("No answer from " + host);
                }
            }
            catch (Exception ex)
            {
                throw new PortException("Cannot open port TCP:" + host, ex);
            }
            _client.ReceiveTimeout = timeoutMillis;
            _stream = _client.GetStream();
        }

        public uint WritePort(byte[] writeBuffer, uint offset, uint size)
        {
            try
            {
                _stream.Write(writeBuffer, (int)offset, (int)size);
                return size;
            }
            catch (IOException ex)
            {
                throw new PortException("Cannot write to the printer", ex);
            }
        }

        // DLE EOT 1: the printer answers one status byte, bit 3 set when it is offline.
        public StarPrinterStatus GetParsedStatus()
        {
            try
            {
                while (_stream.DataAvailable)
                {
                    _stream.ReadByte();
                }
                _stream.Write(new byte[] { 0x10, 0x04, 0x01 }, 0, 3);
                int status = _stream.ReadByte();
                if (status < 0)
                {
                    throw new IOException("The printer closed the port");
                }
                return new StarPrinterStatus { Offline = (status & 0x08) != 0 };
            }
            catch (IOException ex)
            {
                throw new PortException("Cannot read the printer status", ex);
            }
        }

        public StarPrinterStatus BeginCheckedBlock()
        {
            return GetParsedStatus();
        }

        /// <summary>
        /// In this stub the end of a checked block only reads the status once, while the SDK waits
        /// until the printer has finished the job before answering.
        /// </summary>
        public StarPrinterStatus EndCheckedBlock()
        {
            return GetParsedStatus();
        }

        public void Close()
        {
            _client.Close();
        }
    }
}
