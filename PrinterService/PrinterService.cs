/*
 * Windows service that starts the HTTP print API. OnStart asks the injected API helper to connect
 * the printer and start listening, and it logs and rethrows any failure so the start is reported
 * as failed. OnStop only runs the base stop. InitializeComponent sets the service name and loads
 * the log4net configuration, and testStart runs the same startup outside the service control
 * manager.
 */
using System.Net;
using System.Net.Sockets;
using log4net.Config;
using ESCPOS_NET;
using System.IO.Ports;
using ESCPOS_NET.Emitters;
using System;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Threading;
using log4net;
using System.ServiceProcess;
using System.Runtime.CompilerServices;
using Microsoft.Extensions.DependencyInjection;
using System.Security.Policy;
using TeltaTia.Infrastructure;
using TeltaTia.Core.Abstractions;
using System.Security.Cryptography.X509Certificates;
using PrinterService.Core.Abstractions;
using System.Net.Http;
using PrinterService.Helpers;

namespace PrinterService
{
	public class PrinterService : ServiceBase

	{

		#region Global Variables

		private TcpListener tcpListener;
		private TcpClient tcpClient;
		private static BasePrinter printer;
		private static ESC_POS_USB_NET.Printer.Printer printerUSB;
		private const int CheckIntervalSeconds = 10;
		private Timer timer;
		private readonly ILog _logger;
		private HttpListener httpListener;
		private readonly IApplicationSettings _applicationSettings;
		private readonly IApiHelper _apiHelper;
		private bool closeConnection = false;
		private System.ComponentModel.IContainer components = null;


        #endregion

        public PrinterService(IApplicationSettings applicationSettings, IApiHelper apiHelper, ILoggerHelper loggerHelper)

		{
			_applicationSettings = applicationSettings;
            _apiHelper = apiHelper;
			_logger=loggerHelper.Logger;
			InitializeComponent();

		}

		public void testStart()
		{
			_apiHelper.StartListening();
		}

		protected override void OnStart(string[] args)
		{
			try
			{
				_logger.Info("Service running, starting listening");
				_apiHelper.StartListening();
         
			}
			catch (Exception ex)
			{
				_logger.Error(ex.Message);
				// Log the exception and rethrow it to ensure the service stops
				throw;
			}
		}


		protected override void OnStop()
		{
			base.OnStop();

		}

		/// <summary>
		/// Disposes the component container created in InitializeComponent before the base cleanup
		/// runs.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Calling XmlConfigurator.Configure with no argument reads the log4net section of the
		/// application's configuration file.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.ServiceName = "Service1";
			XmlConfigurator.Configure();
		}
	}
}
