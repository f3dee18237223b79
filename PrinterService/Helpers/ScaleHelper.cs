using System;
using System.IO.Ports;
using TeltaTia.Core.Abstractions;

namespace PrinterService.Helpers
{
    /// <summary>
    /// Reads the weight from the serial scale.
    /// </summary>
    public class ScaleHelper : IDisposable
    {
        private readonly SerialPort _serialPort;

        public ScaleHelper(IApplicationSettings applicationSettings)
        {
            // Uses 9600 baud, 8 data bits, no parity and one stop bit. The port opens here, so
            // construction throws when the port is missing or in use.
            _serialPort = new SerialPort(applicationSettings.ScalePort, 9600, Parity.None, 8, StopBits.One)
            {
                NewLine = "\r",
                ReadTimeout = 2000
            };
            _serialPort.Open();
        }

        /// <summary>
        /// Asks the scale for the weight (W) and returns the line it answers, e.g. "  1.25 kg".
        /// </summary>
        public string GetWeight()
        {
            _serialPort.Write("W\r");
            // Blocks until a carriage return arrives, and throws TimeoutException after 2000 ms
            // without one.
            return _serialPort.ReadLine();
        }

        public void Dispose()
        {
            _serialPort.Close();
        }
    }
}
