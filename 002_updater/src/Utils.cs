using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.Zip;
using System.Windows.Shell;
using System.Security.Principal;

namespace updater
{
    static class Utils
    {
        public static void try_delete_file(string file_path) {
            if(File.Exists(file_path)) {
                File.Delete(file_path);
            }
        }

        public static Process get_parent_process() {
            return Process.GetCurrentProcess().Parent();
        }

        /// <summary>
        /// Returns an arbitrary match, or null when none is running.
        /// </summary>
        public static Process get_process_by_name(string process_name) {
            var norlaniaProcesses = Process.GetProcessesByName(process_name);
            foreach(var norlania in norlaniaProcesses) {
                return norlania;
            }
            return null;
        }

        /// <summary>
        /// Asks the main window to close, then waits up to 10000 ms before killing. A process
        /// without a main window has nothing to close, so it waits the full time unless it exits on
        /// its own.
        /// </summary>
        public static void gracefully_exit_process(Process process) {
            process.CloseMainWindow();
            if(!process.WaitForExit(10000))
                process.Kill();
        }

        /// <summary>
        /// Shows a modal progress window, then rethrows any download error on the calling thread
        /// once the window closes.
        /// </summary>
        public static void download_file_ui(string uri, string tempFilePath) {
            Thread.CurrentThread.SetApartmentState(ApartmentState.STA);
            var downloadWindow = new DownloadWindow(uri, tempFilePath);
            downloadWindow.ShowDialog();
            if(downloadWindow.exception != null) {
                throw downloadWindow.exception;
            }
        }

        /// <summary>
        /// Blocks the caller until done. GetAsync here buffers the whole body before anything is
        /// written.
        /// </summary>
        public static void download_file_noui(string uri, string tempFilePath) {
            download_file_async_noui(uri, tempFilePath).GetAwaiter().GetResult();
        }

        static async Task download_file_async_noui(string uri, string tempFilePath) {
            var httpClient = new HttpClient();
            var response = await httpClient.GetAsync(new Uri(uri)).ConfigureAwait(false);
            response.EnsureSuccessStatusCode();
            using(var fs = new FileStream(tempFilePath, FileMode.CreateNew)) {
                await response.Content.CopyToAsync(fs);
            }
        }

        public static string get_registry_key_hklm(string keyPath, string valuename = "") {
            using(var key = Registry.LocalMachine.OpenSubKey(keyPath)) {
                return get_registry_key(key, keyPath, valuename);
            }
        }

        public static string get_registry_key_hkcu(string keyPath, string valuename = "") {
            using(var key = Registry.CurrentUser.OpenSubKey(keyPath)) {
                return get_registry_key(key, keyPath, valuename);
            }
        }

        /// <summary>
        /// A missing key and a missing value both throw, and callers rely on this to fall through
        /// to the next hive. An empty valuename reads the key's default value.
        /// </summary>
        static string get_registry_key(RegistryKey key, string keyPath, string valuename) {
            if(key != null) {
                object value = key.GetValue(valuename);
                if(value != null) {
                    return value.ToString();
                }
                throw new Exception("value not found in registry: '" + keyPath + "'");
            }
            else {
                throw new Exception("key not found in registry: '" + keyPath + "'");
            }
        }

        /// <summary>
        /// UseShellExecute is required for the "runas" verb, which raises the elevation prompt. The
        /// working directory is the file's own folder.
        /// </summary>
        public static Process process_start_cwd(string path, bool elevated_permissions) {
            string workingDirectory = Path.GetDirectoryName(path);
            var startInfo = new ProcessStartInfo {
                FileName = path,
                WorkingDirectory = workingDirectory,
                UseShellExecute = true
            };
            if(elevated_permissions) {
                startInfo.Verb = "runas";
            }
            var process = new Process {
                StartInfo = startInfo
            };
            process.Start();
            return process;
        }

        /// <summary>
        /// Entries that resolve outside outputFolder throw InvalidDataException. Existing files are
        /// overwritten.
        /// </summary>
        internal static void unzip_file(string zipFilePath, string outputFolder) {
            Directory.CreateDirectory(outputFolder); // just to be sure

            string baseFolder = Path.GetFullPath(outputFolder);
            // The trailing separator stops a sibling such as "update2" from passing the prefix
            // check for "update".
            if(!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                baseFolder += Path.DirectorySeparatorChar;
            }

            using(FileStream fs = File.OpenRead(zipFilePath)) {
                using(ZipFile zf = new ZipFile(fs)) {
                    foreach(ZipEntry zipEntry in zf) {
                        // Ignore directories
                        if(zipEntry.IsFile) {
                            // Get the file name and construct the full output path
                            string entryFileName = zipEntry.Name;
                            string fullPath = Path.GetFullPath(Path.Combine(outputFolder, entryFileName));
                            if(!fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase)) {
                                throw new InvalidDataException("zip entry points outside of the output folder: '" + entryFileName + "'");
                            }

                            // Create directories if needed
                            string directoryName = Path.GetDirectoryName(fullPath);
                            if(!string.IsNullOrEmpty(directoryName)) {
                                Directory.CreateDirectory(directoryName);
                            }

                            // Extract the file
                            using(Stream zipStream = zf.GetInputStream(zipEntry)) {
                                using(FileStream outputStream = File.Create(fullPath)) {
                                    byte[] buffer = new byte[4096];
                                    StreamUtils.Copy(zipStream, outputStream, buffer);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A missing directory is not an error and is only logged.
        /// </summary>
        internal static void delete_directory(string directoryPath) {
            if(Directory.Exists(directoryPath)) {
                Directory.Delete(directoryPath, true);
                Console.WriteLine("Directory " + directoryPath + " deleted successfully.");
            }
            else {
                Console.WriteLine("Directory " + directoryPath + " does not exist.");
            }
        }

        /// <summary>
        /// Never overwrites and never throws. If the destination exists or the source is missing,
        /// it only logs and returns.
        /// </summary>
        internal static void rename_directory(string sourceDirectoryPath, string destinationDirectoryPath) {
            if(Directory.Exists(sourceDirectoryPath)) {
                if(!Directory.Exists(destinationDirectoryPath)) {
                    Directory.Move(sourceDirectoryPath, destinationDirectoryPath);
                    Console.WriteLine("Directory moved from " + sourceDirectoryPath + " to " + destinationDirectoryPath + " successfully.");
                }
                else {
                    Console.WriteLine("Destination directory " + destinationDirectoryPath + " already exists.");
                }
            }
            else {
                Console.WriteLine("Source directory " + sourceDirectoryPath + " does not exist.");
            }
        }
    }
}
