/*
 * Locates settings.json in the application's base directory, setting both paths once in the
 * constructor.
 */
using System;
using System.IO;
using TeltaTia.Core.Abstractions;

namespace TeltaTia.Infrastructure
{
    public class ServiceSettings : IServiceSettings
    {
        public string filePath { get; private set; }
        public string folderPath { get; private set; }

        public ServiceSettings()
        {
            SetSettingsFolder();
        }

        /// <summary>
        /// The settings file ships beside the service's executable.
        /// </summary>
        public void SetSettingsFolder()
        {
            // The base directory, not the current working directory, so the file is found however
            // the process is started.
            folderPath = AppDomain.CurrentDomain.BaseDirectory;
            filePath = Path.Combine(folderPath, "settings.json");
        }
    }
}
