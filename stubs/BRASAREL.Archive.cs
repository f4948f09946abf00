// Stand-in for BRASAREL.Archive, the outside archive library that no package registry serves.
// Only the members that CS.Rescue.Map calls, handing on to System.IO.Compression and XmlSerializer.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Xml.Serialization;

namespace BRASAREL
{
    public static class Archive
    {
        /// <summary>
        /// The text encoding of the entry names in an archive.
        /// </summary>
        public static Encoding GetMap()
        {
            return Encoding.UTF8;
        }

        /// <summary>
        /// Unpacks zipFile into folder, creating sub-folders and overwriting files already there.
        /// </summary>
        public static void UnZipFolder(string zipFile, string folder, Encoding map)
        {
            using (ZipArchive zip = ZipFile.Open(zipFile, ZipArchiveMode.Read, map))
            {
                foreach (ZipArchiveEntry entry in zip.Entries)
                {
                    string file = Path.Combine(folder, entry.FullName);
                    Directory.CreateDirectory(Path.GetDirectoryName(file));
                    if (entry.Name.Length > 0)
                        entry.ExtractToFile(file, true);
                }
            }
        }

        public static object Load_XMLObj(string file, Type type)
        {
            using (FileStream fs = File.OpenRead(file))
                return new XmlSerializer(type).Deserialize(fs);
        }
    }
}
