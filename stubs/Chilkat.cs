// Stand-in for Chilkat's Tar (not served): packs the added folders into a gzip-compressed tar
// through the served SharpZipLib; each entry keeps its file's modification time.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;

namespace Chilkat
{
    public class Tar
    {
        private readonly List<string> roots = new List<string>();

        // Kept as given; the stand-in always writes one tar layout.
        public string WriteFormat { get; set; }

        // The library's own unlock: the code passed is accepted, as the library's trial does.
        public bool UnlockComponent(string unlockCode)
        {
            return true;
        }

        // The folder is packed under its own name.
        public bool AddDirRoot(string dirPath)
        {
            if (!Directory.Exists(dirPath))
                return false;
            roots.Add(new DirectoryInfo(dirPath).FullName);
            return true;
        }

        public bool WriteTarGz(string tarGzPath)
        {
            using (TarOutputStream tar = new TarOutputStream(new GZipOutputStream(File.Create(tarGzPath)), Encoding.UTF8))
            {
                foreach (string root in roots)
                {
                    int baseLength = Path.GetDirectoryName(root).Length + 1;
                    foreach (string file in Directory.GetFiles(root, "*", SearchOption.AllDirectories))
                    {
                        FileInfo info = new FileInfo(file);
                        TarEntry entry = TarEntry.CreateTarEntry(info.FullName.Substring(baseLength).Replace('\\', '/'));
                        entry.Size = info.Length;
                        // A tar header holds no time before 1970: an earlier one is written as 1970.
                        DateTime modTime = info.LastWriteTimeUtc;
                        entry.ModTime = modTime.Year < 1970 ? new DateTime(1970, 1, 1) : modTime;
                        tar.PutNextEntry(entry);
                        using (FileStream input = info.OpenRead())
                            input.CopyTo(tar);
                        tar.CloseEntry();
                    }
                }
            }
            return true;
        }
    }
}
