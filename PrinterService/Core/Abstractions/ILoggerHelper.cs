using log4net;

namespace PrinterService.Core.Abstractions
{
    public interface ILoggerHelper
    {
            /// <summary>
            /// Gets the logger.
            /// </summary>
            /// <value>
            /// The logger.
            /// </value>
            ILog Logger { get; }
    }
}
