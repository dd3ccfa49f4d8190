using ICSharpCode.SharpZipLib.Zip;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Reads the whole archive into memory when constructed. Nothing is read from disk after that.
    /// </summary>
    internal class ZipFileHandler
    {

        private string _zipFilePath;
        private string _password;
        private Dictionary<string, byte[]> _fileContents;

        /// <summary>
        /// Loads the zip file and unpacks all its content into local variables. Decoding zip files is only done here!
        /// (you can check the zip file itself has nothing readable, just open it with a text blockreader)
        /// </summary>
        /// <param name="zipFilePath">full path of the zip file to load</param>
        /// <param name="password">password used to decrypt the zip file</param>
        public ZipFileHandler(string zipFilePath, string password)
        {
            _zipFilePath = zipFilePath;
            _password = password;
            _fileContents = new Dictionary<string, byte[]>();
            // Runs in the constructor, so a missing file, a wrong password or a bad archive makes
            // construction fail.
            LoadZipContent();
        }

        private void LoadZipContent()
        {
            // ZipInputStream owns the file stream by default, so disposing it also closes the
            // file.
            using (ZipInputStream zipStream = new ZipInputStream(File.OpenRead(_zipFilePath)))
            {
                // Must be set before the first GetNextEntry so that encrypted entries can be read.
                zipStream.Password = _password;
                ZipEntry entry;
                while ((entry = zipStream.GetNextEntry()) != null)
                {
                    if (!entry.IsDirectory)
                    {
                        using (MemoryStream memoryStream = new MemoryStream())
                        {
                            int size;
                            byte[] buffer = new byte[4096];
                            // Read returns 0 at the end of the current entry, not of the archive.
                            while ((size = zipStream.Read(buffer, 0, buffer.Length)) > 0)
                            {
                                memoryStream.Write(buffer, 0, size);
                            }
                            // The key is the entry's full name inside the archive, including
                            // folders. A duplicate name makes Add throw.
                            _fileContents.Add(entry.Name, memoryStream.ToArray());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// returns true if the zip file has a file with this filenam.
        /// </summary>
        /// <param name="filename">filename of a file in the zip file you want to read</param>
        /// <returns></returns>
        public bool HasFile(string filename)
        {
            // Dictionary keys compare by exact, case-sensitive match.
            if (_fileContents.ContainsKey(filename))
                return true;
            else
                return false;
        }

        /// <summary>
        /// returns the file content (bytes) of the file in zip with the given filename
        /// </summary>
        /// <param name="filename">filename of a file in the zip file you want to read</param>
        /// <returns></returns>
        public byte[] GetFileContent(string filename)
        {
            if (HasFile(filename))
            {
                Console.WriteLine("read zip content: '" + filename + "'");
                // Returns the stored array itself, so changes made by the caller show up in later
                // reads.
                return _fileContents[filename];
            }
            // A missing file gives null rather than an exception.
            return null;
        }

        /// <summary>
        /// Gets all the filenames of the content in zip
        /// </summary>
        /// <returns></returns>
        public List<string> GetFiles()
        {
            // A snapshot of the names, in dictionary order.
            return _fileContents.Keys.ToList<string>();
        }
    }
}
