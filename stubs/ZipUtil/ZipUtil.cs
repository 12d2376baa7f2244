// A small replacement for the ZipUtil plug-in: only the members the project uses. It really
// unzips, with System.IO.Compression.
using System.IO;
using System.IO.Compression;

public static class ZipUtil
{
    // Extracts every entry of the zip file under the directory, creating folders as needed and
    // overwriting files that are already there.
    public static void Unzip(string zipFilePath, string location)
    {
        Directory.CreateDirectory(location);
        ZipFile.ExtractToDirectory(zipFilePath, location, true);
    }
}
