/*
 * Exposes settings file and folder paths, plus a call that sets the folder.
 */
namespace TeltaTia.Core.Abstractions
{
    public interface IServiceSettings
    {
        string filePath { get; }
        string folderPath { get; }

        void SetSettingsFolder();
    }
}
