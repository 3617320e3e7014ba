/*
 * Lets the loading view extract an archive into a directory.
 */
namespace Launcher.Zip
{
    internal interface IZipFileService
    {
        void Extract(string zipFilePath, string directory);
    }
}
