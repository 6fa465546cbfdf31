using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace POSSPRO_Library
{
    /// <summary>
    /// Files of the sync, relative to the working directory: data-sync files and their zip in
    /// DataSync, item images in ItemsImages, the company logo as CompanyLogo.png.
    /// </summary>
    public class FilesAndFolders
    {
        public static string DataSyncFolder = "DataSync";
        public static string ItemsImagesFolder = "ItemsImages";
        public static string LogoFileName = "CompanyLogo.png";

        /// <summary>
        /// Writes the content to fileName in the data-sync folder and returns its path, or
        /// string.Empty when there is nothing to send (no content, or an empty JSON list).
        /// </summary>
        public static string CreateDataSyncFileFromString(string content, string fileName)
        {
            if (string.IsNullOrWhiteSpace(content) || content.Trim() == "[]")
            {
                return string.Empty;
            }
            Directory.CreateDirectory(DataSyncFolder);
            string path = Path.GetFullPath(Path.Combine(DataSyncFolder, fileName));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>
        /// Zips each file under its key plus extension and returns the zip's path, or string.Empty
        /// when no file went in.
        /// </summary>
        public static string CreateDataSyncZipFile(Dictionary<string, string> filesPaths, string zipFileName, string extension)
        {
            Directory.CreateDirectory(DataSyncFolder);
            string zipPath = Path.GetFullPath(Path.Combine(DataSyncFolder, zipFileName));
            DeleteFileIfExists(zipPath);
            int added = 0;
            using (ZipArchive archive = ZipFile.Open(zipPath, ZipArchiveMode.Create))
            {
                foreach (KeyValuePair<string, string> file in filesPaths)
                {
                    if (file.Value != string.Empty && File.Exists(file.Value))
                    {
                        archive.CreateEntryFromFile(file.Value, file.Key + extension);
                        added++;
                    }
                }
            }
            if (added == 0)
            {
                DeleteFileIfExists(zipPath);
                return string.Empty;
            }
            return zipPath;
        }

        public static void DeleteFileIfExists(string path)
        {
            if (!string.IsNullOrEmpty(path) && File.Exists(path))
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Moves a downloaded images zip from the working directory into the images folder.
        /// </summary>
        public static void MoveItemsImagesZipFile(string fileName)
        {
            Directory.CreateDirectory(ItemsImagesFolder);
            string destination = Path.Combine(ItemsImagesFolder, fileName);
            DeleteFileIfExists(destination);
            File.Move(fileName, destination);
        }

        /// <summary>
        /// Extracts the images zip in the images folder over the images there, then removes it.
        /// </summary>
        public static void ExtractItemsImagesFromZip(string fileName)
        {
            string zipPath = Path.Combine(ItemsImagesFolder, fileName);
            using (ZipArchive archive = ZipFile.OpenRead(zipPath))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    entry.ExtractToFile(Path.Combine(ItemsImagesFolder, Path.GetFileName(entry.FullName)), true);
                }
            }
            File.Delete(zipPath);
        }

        public static string GetLogoImageFilePath()
        {
            return Path.GetFullPath(LogoFileName);
        }
    }
}
