/*
 * Hands out the log4net logger named PrinterService as a property.
 */
using log4net;
using PrinterService.Core.Abstractions;

namespace PrinterService.Helpers
{
    public class LoggerHelper : ILoggerHelper
    {
        public ILog Logger { get; } = LogManager.GetLogger("PrinterService");
    }
}
