/*
 * Wraps a Star printer port opened through the StarIO factory for the printer name and emulation
 * held in the injected printer info. Connect must run first, since it stores the port that Print,
 * CheckDrawer and CheckPrinter read through the Port property, and ReleasePort hands that same
 * port back to the factory. CreateCommander makes a command builder whose byte buffer Print writes
 * to the port. Both status checks skip the port for USB printers using StarGraphic emulation and
 * report the connection flag from printer info instead.
 */
using PrinterService.Core.Abstractions;
using StarMicronics.StarIO;
using StarMicronics.StarIOExtension;
using System;
using System.Runtime.Remoting.Messaging;
using TeltaTia.Core.Abstractions;
using log4net;

namespace PrinterService.Helpers
{
    /// <summary>
    /// Establishes the Star Printer connection.
    /// </summary>
    public class StarConnection : IStarConnection, IPrinterConnection
    {
        /// <summary>
        /// Null until Connect succeeds; ReleasePort and the Port-based calls below all use
        /// whichever port it last stored.
        /// </summary>
        private IPort _port;
        private readonly IApplicationSettings _applicationSettings;
        private readonly ILANPrinterStatus _lanPrinterStatus;
        private readonly ILog _logger;
        private readonly IPrinterInfo _printerInfo;

        public IPort Port { get { return _port; } }

        /// <summary>
        /// Establishes the star printer connection.
        /// </summary>
        /// <param name="applicationSettings"></param>
        /// <param name="loggerHelper"></param>
        /// <param name="lanPrinterStatus"></param>
        /// <param name="printerInfo"></param>
        public StarConnection(IApplicationSettings applicationSettings,
                              ILoggerHelper loggerHelper,
                              ILANPrinterStatus lanPrinterStatus,
                              IPrinterInfo printerInfo)
        {
            _applicationSettings = applicationSettings;
            _logger = loggerHelper.Logger;
            _lanPrinterStatus = lanPrinterStatus;
            _printerInfo = printerInfo;
        }

        /// <summary>
        /// Connects to the printer using Star SDK
        /// </summary>
        public void Connect()
        {
            try
            {
                // Arguments are the printer name as port name, empty port settings and a 2000 ms
                // timeout.
                _port = Factory.I.GetPort(_printerInfo.PrinterName, "", 2000);
                _logger.Info("Printer Connected " + _printerInfo.PrinterName);
            }
            catch (Exception)
            {
                // The original exception is replaced, so callers see only this message naming the
                // printer.
                throw new Exception("Printer and port " + _printerInfo.PrinterName + " are not connected");
            }

        }

        /// <summary>
        /// Releases the printer port.
        /// </summary>
        public void ReleasePort()
        {
            Factory.I.ReleasePort(_port);
        }

        /// <summary>
        /// Creates the command.
        /// </summary>
        /// <returns></returns>
        public ICommandBuilder CreateCommander()
        {
            return StarIoExt.CreateCommandBuilder(_printerInfo.Vendor);
        }

        /// <summary>
        /// Prints the specified commander.
        /// </summary>
        /// <param name="commanders">The commander.</param>
        public void Print(ICommandBuilder commanders)
        {
            try
            {
                // Sends the builder's whole command buffer from offset 0; its length is cast to
                // uint for the SDK.
                Port.WritePort(commanders.Commands, 0, (uint)commanders.Commands.Length);
            }
            catch (Exception e)
            {
                _logger.Error(e.Message ?? "");
                // Rethrows after logging, so callers still see the port failure.
                throw;
            }
        }
        public bool CheckDrawer()
        {
            bool isSuccess = false;
            StarPrinterStatus status;
            try
            {
                // The match is case-sensitive: a name such as "USBPRN:" would not take this
                // shortcut and would query the port.
                if (_printerInfo.PrinterName.Contains("usb") && _printerInfo.Vendor == Emulation.StarGraphic)
                {
                    isSuccess = _printerInfo.IsConnected;
                    return isSuccess;
                }
                status = Port.GetParsedStatus();
                if (status == null)
                {
                    // Only PortException is caught below, so this and the offline exception reach
                    // the caller instead of a false result.
                    throw new Exception("Printer status was null");
                }
                else if (status.Offline)
                {
                    throw new Exception("Printer is Offline");
                }
                // Offline is false here, so this is always true.
                isSuccess = !status.Offline;
                return isSuccess;

            }
            catch (PortException ex)
            {
                _logger.Error(ex.Message ?? "");
                return false;
            }

        }
        public bool CheckPrinter()
        {
            bool isSuccess = false;
            try
            {
                if (_printerInfo.PrinterName.Contains("usb") && _printerInfo.Vendor == Emulation.StarGraphic)
                {
                    isSuccess = _printerInfo.IsConnected;
                    return isSuccess;
                }

                // Status is read inside a checked block; an OperationCanceledException from it
                // yields false without logging.
                Port.BeginCheckedBlock();
                StarPrinterStatus status = Port.GetParsedStatus();
                isSuccess = !status.Offline;
                Port.EndCheckedBlock();
                return isSuccess;
            }
            catch (OperationCanceledException)
            {
                return false;
            }
            catch (PortException ex)
            {
                _logger.Error(ex.Message ?? "");
                return false;
            }
        }
    }
}
