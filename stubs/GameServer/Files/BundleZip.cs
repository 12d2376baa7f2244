// Part of the game-server stand-in: a plain stand-in for the game's server, not the real server.
using System;
using System.IO;
using System.IO.Compression;

namespace GameServer
{
    /// <summary>Zips a bundle folder in memory; entries are "NAME/relative/path".</summary>
    internal static class BundleZip
    {
        public static byte[] Build(string folder, string name)
        {
            string root = Path.GetFullPath(folder);
            string[] files = Directory.GetFiles(root, "*", SearchOption.AllDirectories);
            Array.Sort(files, StringComparer.Ordinal);

            using (var memory = new MemoryStream())
            {
                using (var zip = new ZipArchive(memory, ZipArchiveMode.Create, true))
                {
                    foreach (string file in files)
                    {
                        string relative = Path.GetRelativePath(root, file).Replace('\\', '/');
                        ZipArchiveEntry entry = zip.CreateEntry(name + "/" + relative, CompressionLevel.Optimal);
                        using (Stream target = entry.Open())
                        using (FileStream source = File.OpenRead(file))
                        {
                            source.CopyTo(target);
                        }
                    }
                }

                return memory.ToArray();
            }
        }
    }
}
