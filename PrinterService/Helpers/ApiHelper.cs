/*
 * Exposes the printer over HTTP. StartListening connects the printer, opens an HttpListener on the
 * configured address and port under /print/, and hands each incoming request to the thread pool.
 * ReceiveRequest answers CORS preflight, reads a JSON RequestDTO from POST bodies and passes it to
 * ExecuteCommand, which switches on the command string. Query commands write their own text body,
 * while print commands go through the command selector, the label helper or the printer helper.
 * ExecuteCommand reports success as a bool, and ReceiveRequest maps it to 200 with OK or to 400,
 * and maps exceptions to 500.
 */
using PrinterService.Core.Abstractions;
using ESCPOS_NET;
using log4net;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using TeltaTia.Core.Abstractions;
using ZenviVio.Core.Demo.DTO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using PrinterService.Infrastructure;
using StarMicronics.StarIOExtension;
using System.Transactions;

namespace PrinterService.Helpers
{
    public class ApiHelper : IApiHelper, IDisposable
    {
        private HttpListener httpListener;
        private readonly IApplicationSettings _applicationSettings;
        private readonly ISelectCommands _selectCommands;
        private readonly ILabelPrinterHelper _labelPrinterHelper;
        private readonly ILog _logger;
        private readonly PrinterHelper _printerHelper;
        private readonly string _filePath;
        public ApiHelper(
            IApplicationSettings applicationSettings,
            ISelectCommands selectCommands,
            ILabelPrinterHelper labelPrinterHelper,
            ILoggerHelper loggerHelper,
            PrinterHelper printerHelper
          )
        {
            _applicationSettings = applicationSettings;
            _filePath = _applicationSettings.LogoPath;
            _selectCommands = selectCommands;
            _labelPrinterHelper = labelPrinterHelper;
            _logger = loggerHelper.Logger;
            _printerHelper = printerHelper;
        }




        public void StartListening()
        {
            try
            {
                // Connecting first means a printer failure aborts startup before any port is
                // opened; the catch only rethrows, so the exception reaches the caller unchanged.
                _printerHelper.Connect();
            }
            catch (Exception)
            {
                throw;
            }
          
            httpListener = new HttpListener();
            httpListener.Prefixes.Add($"http://{_applicationSettings.IPListener}:{_applicationSettings.PortListener}/print/");
            httpListener.Start();
            Thread listenerThread;
            // A dedicated foreground thread blocks in GetContext, and its loop ends once Dispose
            // closes the listener and IsListening turns false.
            listenerThread = new Thread(() =>
            {
                while (httpListener.IsListening)
                {
                    try
                    {

                        var context = httpListener.GetContext();
                        // Each request runs on a pool thread so a slow print job does not hold up
                        // accepting the next one, which means several requests can use the shared
                        // printer helper at the same time.
                        ThreadPool.QueueUserWorkItem(o => ReceiveRequest(context));
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from GetContext, including the one raised when the listener
                        // is closed, are logged, and the loop then re-checks IsListening.
                        _logger.Error("Listener error: " + ex.Message);
                        // Continue listening despite the error
                    }
                }
            });
            listenerThread.Start();
            _logger.Info("Start listening...");
           
            // The picture download runs only after the listener has started, and only when a URL
            // is configured.
            if (!string.IsNullOrEmpty(_applicationSettings.PictureURL))
            {
                _applicationSettings.DownloadImage();
            }
        }

        public void Dispose()
        {
            // Closing the listener stops the accept loop; the null check covers Dispose being
            // called before StartListening.
            httpListener?.Close();
            GC.SuppressFinalize(this);
        }

        public void ReceiveRequest(HttpListenerContext context)
        {
            try
            {
                // The header is added before any branch so preflight, success and error responses
                // all carry it.
                context.Response.AddHeader("Access-Control-Allow-Origin", "*");
                // Browser preflight is answered with the allowed method and header and no body.
                if (context.Request.HttpMethod == "OPTIONS")
                {
                    context.Response.AddHeader("Access-Control-Allow-Methods", "POST, OPTIONS");
                    context.Response.AddHeader("Access-Control-Allow-Headers", "Content-Type");
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                    return;
                }

                // Methods other than OPTIONS and POST get no body and the default status of 200
                // when finally closes the response.
                if (context.Request.HttpMethod == "POST")
                {
                    // The body is decoded with the encoding the client declared for the request.
                    using (var reader = new StreamReader(context.Request.InputStream, context.Request.ContentEncoding))
                    {
                        string requestData = reader.ReadToEnd();
                        // Malformed JSON throws and ends in the 500 branch; a body that
                        // deserializes to null gets 400.
                        var request = JsonConvert.DeserializeObject<RequestDTO>(requestData);
                        if (request != null)
                        {
                            bool result = ExecuteCommand(request, context);
                            if (result)
                            {
                                // GET PIC, GET GLOBAL and GET WEIGHT have already sent their answer
                                if (context.Response.ContentLength64 == 0)
                                {
                                    // Writing the two bytes of OK sends the status line and
                                    // headers, so StatusCode has to be set before the write.
                                    context.Response.StatusCode = 200;
                                    context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("OK"), 0, 2);
                                }
                                _logger.Info("Command Executed: " + request.Command);
                            }
                            else
                            {
                                // A false result covers commands that return false, such as a
                                // failed connection test, and any exception that ExecuteCommand
                                // caught and logged.
                                context.Response.StatusCode = 400;
                                _logger.Info("Command Not Executed: " + request.Command);
                            }

                        }
                        else
                        {
                            context.Response.StatusCode = 400; // Bad Request
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // This status only takes effect if nothing has been written to the output stream
                // yet, because a body write has already sent the headers.
                _logger.Error(ex.Message);
                context.Response.StatusCode = 500; // Internal Server Error
            }
            finally
            {
                // Every path closes the response here, which sends it to the client and releases
                // the connection.
                context.Response.Close();
            }
        }

      

        /// <summary>
        /// Runs one command from a deserialized request and returns true on success; any exception
        /// is logged and turned into false, so callers never see it. A commander is created on
        /// every call, including for commands that do not print.
        /// </summary>
        public bool ExecuteCommand(RequestDTO request, HttpListenerContext context)
        {
            try
            {
                var commander = _printerHelper.CreateCommander();

                bool result = false;
                // Matching is exact and case-sensitive, and any string not listed falls into the
                // default print branch.
                switch (request.Command)
                {
                    case "GET PIC":
                    case "GET GLOBAL":
                        // Headers are set before the first write because that write sends them;
                        // ReceiveRequest later checks ContentLength64 to skip its OK body.
                        var receiptText = _selectCommands.ReceiptText(request);
                        var buffer = Encoding.UTF8.GetBytes(receiptText);
                        context.Response.StatusCode = 200;
                        context.Response.ContentType = "text/plain; charset=utf-8";
                        context.Response.ContentLength64 = buffer.Length;

                        context.Response.OutputStream.Write(buffer, 0, buffer.Length);
                        result = true;
                        break;
                    case "TEST CONNECTION":
                        result= _printerHelper.CheckPrinter();
                        break;
                    case "CHECK DRAWER":
                        // The drawer command is printed first, and then CheckDrawer reads the
                        // printer status, which becomes the result.
                        _selectCommands.Commands(_printerHelper.receiptWriter, request);
                        _printerHelper.Print(commander);
                        result= _printerHelper.CheckDrawer();
                        break;
                    case "GET WEIGHT":
                        using (ScaleHelper scale = new ScaleHelper(_applicationSettings))
                        {
                           string weightRaw= scale.GetWeight();
                            string formatted = string.Empty;
                            // The first run of digits, dots and minus signs in the raw reading is
                            // parsed with the current culture. For example, a reading of
                            // ST,+001.250kg yields 001.250, which parses to 1.25 where the dot is
                            // the decimal separator and is written by N as 1.25 in such a culture.
                            // If nothing parses, the body is the SCALE prefix followed by an empty
                            // value.
                            if (double.TryParse(Regex.Match(weightRaw, @"[-.0-9]+").Value, out double weight))
                            {
                               
                                // Formats with the "N" format (culture's default decimals and group separator)
                                formatted = weight.ToString("N");
                            }
                            string weightText = $"  SCALE,{formatted}";
                            var weightBuffer = Encoding.UTF8.GetBytes(weightText);
                            // No StatusCode is set here, so the response goes out with the default
                            // 200.
                            context.Response.ContentType = "text/plain; charset=utf-8";
                            context.Response.ContentLength64 = weightBuffer.Length;
                            context.Response.OutputStream.Write(weightBuffer, 0, weightBuffer.Length);
                        }
                        result = true;
                        break;
                    case "PRINT LABEL":
                        // Data is re-serialized with ToString and parsed as a list, and labels
                        // print in list order. An exception partway through leaves the earlier
                        // labels printed and returns false.
                        var products=JsonConvert.DeserializeObject<List<ProductLabelDTO>>(request.Data.ToString());
                        foreach (ProductLabelDTO product in products)
                        {
                            _labelPrinterHelper.PrintLabel(product);
                        }
                        result = true;
                        break;
                    case "PRINT BARCODE":
                        // Follows the same pattern as PRINT LABEL, but calls the barcode print
                        // method for each entry.
                        var barcode = JsonConvert.DeserializeObject<List<ProductBarcodeDTO>>(request.Data.ToString());
                        foreach (ProductBarcodeDTO product in barcode)
                        {
                            _labelPrinterHelper.PrintProductBarcode(product);
                        }
                            result = true;
                        break;

                    default:
                        // Every unrecognized command is treated as a receipt: the selector writes
                        // it through the printer helper's writer, and then Print is called with
                        // the commander created at the top.
                        _selectCommands.Commands(_printerHelper.receiptWriter, request);
                        _printerHelper.Print(commander);
                        result = true;
                        break;


                }


                return result;
            }
            catch (Exception ex)
            {
                _logger.Error("Message: " + ex.Message);
                return false;
            }
        }
    }
}
