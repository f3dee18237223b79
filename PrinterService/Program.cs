/*
 * Entry point that sets up dependency injection and runs the printer service under the service
 * control manager. Most components are registered as singletons, so the API helper, settings and
 * connections each exist once, and ServiceBase.Run blocks until the service stops.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using System.IO;
using System.ServiceProcess;
using TeltaTia.Core.Abstractions;
using TeltaTia.Core.DTO;
using TeltaTia.Infrastructure;
using PrinterService.Core.Abstractions;
using PrinterService.Helpers;

namespace PrinterService
{
	internal static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main()
		{
			// A service starts with a working directory outside its install folder, so this makes
			// relative paths resolve against the application folder.
			Directory.SetCurrentDirectory(AppContext.BaseDirectory);
			var collection = new ServiceCollection();
			collection.AddSingleton<IServiceSettings, ServiceSettings>();
			collection.AddSingleton<IApiHelper, ApiHelper>();
			collection.AddSingleton<ISelectCommands, SelectCommans>();
			collection.AddSingleton<IApplicationSettings>(sp =>
			{
				// A factory is used so that Load runs once, when the settings are first requested
				// and before any consumer reads them.
				var app = new ApplicationSettings(sp.GetRequiredService<IServiceSettings>());
				app.Load();
				return app;
			});
			collection.AddSingleton<ILANPrinterStatus, LANPrinterStatus>();
			collection.AddSingleton<IDrawerHelper, DrawerHelper>();
            collection.AddSingleton<ILabelPrinterHelper, LabelPrinterHelper>();
            collection.AddSingleton<ILoggerHelper, LoggerHelper>();
			collection.AddSingleton<IPrinterInfo, PrinterInfo>();
			collection.AddSingleton<GenericConnection>();
			collection.AddSingleton<StarConnection>();

			// PrinterHelper is transient, but the singleton ApiHelper keeps the single instance it
			// was given when it was created.
			collection.AddTransient<PrinterHelper>();
			collection.AddTransient<PrinterService>();
			var serviceProvider = collection.BuildServiceProvider();

			ServiceBase[] ServicesToRun;
			ServicesToRun = new ServiceBase[]
			{
				serviceProvider.GetRequiredService<PrinterService>()
			};
			ServiceBase.Run(ServicesToRun);
           
		}
	}
}
