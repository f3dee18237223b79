/*
 * Holds the service settings, filled in place from the JSON file whose path ServiceSettings
 * supplies, and downloads the logo to a fixed path. Properties keep their defaults until Load
 * runs.
 */
using System.IO;
using System.Net;
using Newtonsoft.Json;
using StarMicronics.StarIOExtension;
using TeltaTia.Core.Abstractions;

namespace TeltaTia.Infrastructure
{
    public class ApplicationSettings : IApplicationSettings
    {
        private readonly IServiceSettings _serviceSettings;

        public string IPListener { get; set; }
        public int PortListener { get; set; }
        public string PictureURL { get; set; }
        /// <summary>
        /// Get-only, so PopulateObject cannot overwrite it from the file.
        /// </summary>
        public string LogoPath { get; } = "/Pictures/logo.jpg";
        public string ThermalPrinter { get; set; }
        public Emulation Vendor { get; set; }
        public string LabelPrinter { get; set; }
        public string ScalePort { get; set; }

        public ApplicationSettings(IServiceSettings serviceSettings)
        {
            _serviceSettings = serviceSettings;
        }

        public void Load()
        {
            // Keys absent from the file leave their properties unchanged; a missing file makes
            // ReadAllText throw.
            JsonConvert.PopulateObject(File.ReadAllText(_serviceSettings.filePath), this);
        }

        public void DownloadImage()
        {
            // Creates the folder first, since DownloadFile does not create it.
            Directory.CreateDirectory(Path.GetDirectoryName(LogoPath));
            using (var client = new WebClient())
            {
                // A file URI works as well, as the logo test shows.
                client.DownloadFile(PictureURL, LogoPath);
            }
        }
    }
}
