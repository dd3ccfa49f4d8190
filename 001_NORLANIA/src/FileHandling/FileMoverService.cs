using System;
using System.IO;

namespace NORLANIA.FileHandling
{
    /// <summary>
    /// Moves a file into a subfolder next to another file path.
    /// </summary>
    public static class FileMoverService
    {
        /// <summary>
        /// Moves the specified source file into a subfolder of the target directory
        /// </summary>
        /// <param name="sourceFilePath">Path of the source file which is to be moved</param>
        /// <param name="destFilePath">Destination path/filename whose directory holds the subfolder</param>
        /// <param name="destSubfolderName">If the destination subfolder does not exist,
        /// it will be created and the source file is moved to it</param>
        public static void MoveFileToSubfolder(string sourceFilePath, string destFilePath, 
            string destSubfolderName)
        {
            // Every exception, including the argument checks below, is caught and only written to
            // the console, so the caller never learns that the move failed.
            try
            {
                if (string.IsNullOrWhiteSpace(sourceFilePath))
                {
                    throw new ArgumentException("Source file path cannot be empty.", "sourceFilePath");
                }

                if (!File.Exists(sourceFilePath))
                {
                    throw new FileNotFoundException("The source file does not exist.", sourceFilePath);
                }

                string destDirectory = Path.GetDirectoryName(destFilePath);
                // A bare file name such as "report.pdf" gives an empty directory and ends here.
                if (string.IsNullOrWhiteSpace(destDirectory))
                {
                    throw new InvalidOperationException("Could not determine the directory of the destination file.");
                }

                string destFileDirectory = Path.Combine(destDirectory, destSubfolderName);
                if (!Directory.Exists(destFileDirectory))
                {
                    // Also creates any missing parent directories.
                    Directory.CreateDirectory(destFileDirectory);
                }

                string fileName = Path.GetFileName(sourceFilePath);
                string destFile = Path.Combine(destFileDirectory, fileName);

                // On .NET Framework File.Move cannot overwrite, so an existing file of the same
                // name makes the move fail and the source stays in place.
                File.Move(sourceFilePath, destFile);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.ToString());
            }

        }
    }
}
