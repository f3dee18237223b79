/*
 * Drives a network receipt printer through ESCPOS_NET while building print data with Star command
 * builders. Connect must run first: it creates the NetworkPrinter for the configured IP and port,
 * subscribes to its events and sends an initialize command. Status events keep Printer.Status
 * current, and the check methods read those cached flags, except that printers with TCP in their
 * name are probed over the network instead. Print writes an Epson code page selection plus the
 * builder's bytes, then disposes the printer.
 */
using PrinterService.Core.Abstractions;
using ESCPOS_NET;
using ESCPOS_NET.Emitters;
using log4net;
using System;
using System.IO.Ports;
using System.Threading.Tasks;
using TeltaTia.Core.Abstractions;
using StarMicronics.StarIO;
using StarMicronics.StarIOExtension;
using System.Net.Sockets;
using TeltaTia.Infrastructure;

namespace PrinterService.Helpers
{
    public class GenericConnection : IGenericConnection, IPrinterConnection
    {
        private readonly IApplicationSettings _applicationSettings;
        private readonly ILANPrinterStatus _lanPrinterStatus;
        private readonly ILog _logger;
        public BasePrinter Printer { get; set; }
        private readonly IPrinterInfo _printerInfo;
        /// <summary>
        /// This raw TCP port is used both in the connection string and for the LAN probe, and is
        /// 9100 unless changed.
        /// </summary>
        public string PrinterPort { get; set; } = "9100";
        public GenericConnection(IApplicationSettings applicationSettings, ILoggerHelper loggerHelper, ILANPrinterStatus lanPrinterStatus,IPrinterInfo printerInfo)
        {
            _applicationSettings = applicationSettings;
         
            _logger = loggerHelper.Logger;
            _lanPrinterStatus = lanPrinterStatus;
            _printerInfo = printerInfo;
        }

        public bool CheckDrawer()
        {
            // Reads the cached online flag and throws if Connect has not run or the flag holds no
            // value; that exception reaches ExecuteCommand, which returns false.
            return Printer.Status.IsPrinterOnline.Value;
        }

        public bool CheckPrinter()
        {
            bool result = false;
            try
            {
                
                // The printer name decides the check: names containing TCP are probed at PrinterIP
                // and PrinterPort, blocking on the async result, and others use the status pushed
                // by the printer. A null name ends in the catch and returns false.
                if (_printerInfo.PrinterName.Contains("TCP"))
                {
                    result = _lanPrinterStatus.IsPrinterConnected(_printerInfo.PrinterIP, PrinterPort, 500).Result;
                }
                else
                {
                    result = Printer.Status.IsPrinterOnline.Value;
                }
                return result;
            }
            catch (Exception ex)
            {
                _logger.Error(ex.Message??"");
                return false;
            }
        }

        public void Connect()
        {
            try
            {
                // A null or empty name stops the connection before any printer object is created;
                // the catch logs it and rethrows.
                if (string.IsNullOrEmpty(_printerInfo.PrinterName))
                {
                    throw new Exception("Printer name is not valid.");
                }
                Printer = new NetworkPrinter(new NetworkPrinterSettings { ConnectionString = $"{_printerInfo.PrinterIP}:{PrinterPort}" });
                // Handlers are attached right after construction so that the connect and status
                // events reach Printer_Connected and Printer_StatusChanged.
                Printer.Connected += Printer_Connected;
                Printer.StatusChanged += Printer_StatusChanged;
                // ESC @ : initialize printer
                Printer.Write(new byte[] { 27, 64 });

            }
            catch (Exception)
            {
                _logger.Error("Printer and port " + _printerInfo.PrinterName + " are not connected");
                throw;
            }
        }

        private void Printer_StatusChanged(object sender, EventArgs e)
        {
            // The cast assumes the event always carries PrinterStatusEventArgs. The four flags are
            // copied so that later checks can read them synchronously.
            PrinterStatusEventArgs status = (PrinterStatusEventArgs)e;
            Printer.Status.IsPrinterOnline = status.IsPrinterOnline;
            Printer.Status.IsCashDrawerOpen = status.IsCashDrawerOpen;
            Printer.Status.IsCoverOpen = status.IsCoverOpen;
            Printer.Status.IsPaperOut = status.IsPaperOut;
        }
        private void Printer_Connected(object sender, EventArgs e)
        {
            // GS a 255 : enable automatic status back
            Printer.Write(new byte[] { 29, 97, 255 });
        }

        public ICommandBuilder CreateCommander()
        {
            // Vendor selects the Star builder emulation, so the bytes built follow that printer's
            // command set.
            return StarIoExt.CreateCommandBuilder(_printerInfo.Vendor);
        }

        public void Print(ICommandBuilder commanders)
        {
            // The Epson emitter is used only to produce the PC858 Euro code page selection, which
            // is written ahead of the builder's commands in the same Write call.
            ICommandEmitter emitter = new EPSON();

            Printer.Write(emitter.CodePage(CodePage.PC858_EURO), commanders.Commands);

            // The wait comes before Dispose so the write has time to go out. After this call
            // Printer is disposed, and another print needs Connect to run again.
            Task.Delay(200).Wait();
            Printer.Dispose();
        }
        public void ReleasePort()
        {
        }
    }
}
