using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

namespace updater
{
    /// <summary>
    /// Interaction logic for DownloadWindow.xaml
    /// </summary>
    public partial class DownloadWindow : Window
    {
        string uri;
        string filepath;

        public int Progress { get; set; }

        /// <summary>
        /// Set when the download fails. The caller reads it after the dialog closes and rethrows
        /// it.
        /// </summary>
        public Exception exception = null;

        public DownloadWindow(string uri, string filepath) {
            InitializeComponent();
            this.uri = uri;
            this.filepath = filepath;
        }

        /// <summary>
        /// Errors are captured instead of thrown so the window always closes and ShowDialog
        /// returns.
        /// </summary>
        private async void Window_Loaded(object sender, RoutedEventArgs e) {
            ProgressBar.Value = 0;

            try {
                await download_file_async_noui(this.uri, this.filepath);
            }
            catch(Exception ex) {
                this.exception = ex;
            }

            Close();
        }

        async Task download_file_async_noui(string uri, string tempFilePath) {
            var httpClient = new HttpClient();
            var response = await httpClient.GetAsync(new Uri(uri), HttpCompletionOption.ResponseHeadersRead).ConfigureAwait(false);

            response.EnsureSuccessStatusCode();
            set_progress(5);

            // Read the response and save it to the temp file.
            using (var contentStream = await response.Content.ReadAsStreamAsync())
            {
                var contentLength = response.Content.Headers.ContentLength;
                // CreateNew throws if the file already exists, so callers must delete the temp
                // file first.
                using (var fileStream = new FileStream(tempFilePath, FileMode.CreateNew))
                {
                    var buffer = new byte[8192];
                    long totalRead = 0;
                    int read;
                    while ((read = await contentStream.ReadAsync(buffer, 0, buffer.Length)) > 0)
                    {
                        await fileStream.WriteAsync(buffer, 0, read);
                        totalRead += read;
                        if (contentLength.HasValue)
                        {
                            // Example: 4096 of 8192 bytes read gives 50. Without a Content-Length
                            // header the bar stays at 5 until the end.
                            set_progress((int)((totalRead * 100) / contentLength.Value));
                        }
                    }
                }
            }

            set_progress(100);
        }

        void set_progress(int progress) {
            // Invoke marshals onto the UI thread, because the awaits above may resume off it.
            this.Dispatcher.Invoke(() => { ProgressBar.Value = progress; }, DispatcherPriority.Background);
        }
    }
}
