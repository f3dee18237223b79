/*
 * Read-only view of the service settings: listener, logo source and path, printer names,
 * emulation, scale port, and the logo download.
 */
using StarMicronics.StarIOExtension;

namespace TeltaTia.Core.Abstractions
{
    public interface IApplicationSettings
    {
        string IPListener { get; }
        int PortListener { get; }
        string PictureURL { get; }
        string LogoPath { get; }
        string ThermalPrinter { get; }
        Emulation Vendor { get; }
        string LabelPrinter { get; }
        string ScalePort { get; }

        void DownloadImage();
    }
}
