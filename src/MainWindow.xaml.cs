/*
 * Hosts the launcher after login, with a logout button that hides the window and reopens the login
 * dialog, and a download button that copies a set of files into a chosen folder. The download
 * reads a JSON manifest from the portal, then fetches each listed URL in turn with one HttpClient.
 * It rebuilds each URL's folder structure under the target folder and advances the progress bar by
 * bytes written. FileData and FileItem are the shapes that manifest is deserialized into.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Launcher.Models;

namespace Launcher
{
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void LogoutButton_Click(object sender, RoutedEventArgs e)
        {
            // Set first so the new LoginView does not log in again automatically with the saved
            // credentials.
            UserModel.HasLoggedOut = true;

            this.Hide();

            var loginView = new LoginView();
            // Blocks until the dialog closes; a successful login shows a MainWindow again through
            // LoginView.ShowMainWindow.
            loginView.ShowDialog();
            if (!loginView.IsSuccessfulLogin)
            {
                Application.Current.Shutdown();
            }
        }

        private async void DownloadButton_Click(object sender, RoutedEventArgs e)
        {
            using var folderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            if (folderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string folderPath = Path.Combine(folderBrowserDialog.SelectedPath, "gameclient3.3.5");

                Directory.CreateDirectory(folderPath);

                try
                {
                    // Any failure in the manifest fetch, URL parsing or a file download lands in
                    // the catch below, and files written before the failure stay on disk.
                    await DownloadHttpFiles(Properties.Settings.Default.PortalUrl + "/wp-content/plugins/wp_lapi/files_data.json", folderPath);
                }
                catch (Exception ex)
                {
                    MessageBox.Show($"Ошибка загрузки: {ex.Message}");
                }
            }
        }

        private async Task DownloadHttpFiles(string jsonUrl, string localPath)
        {
            using (HttpClient client = new HttpClient())
            {
                HttpResponseMessage response = await client.GetAsync(jsonUrl);
                if (response.IsSuccessStatusCode)
                {
                    var json = await response.Content.ReadAsStringAsync();
                    FileData fileData = JsonConvert.DeserializeObject<FileData>(json);

                    long totalSize = fileData.TotalSize;
                    long downloadedSize = 0;

                    foreach (var file in fileData.Files)
                    {
                        string directoryPath = Path.Combine(localPath, GetDirectoryPathFromUrl(file.Path));
                        string filePath = Path.Combine(directoryPath, Path.GetFileName(file.Path));
                        // Entries whose resolved path falls outside localPath are skipped rather
                        // than downloaded.
                        if (!IsInsideFolder(localPath, filePath))
                        {
                            continue;
                        }

                        if (!Directory.Exists(directoryPath))
                        {
                            Directory.CreateDirectory(directoryPath);
                        }

                        // ResponseHeadersRead lets the body stream straight into the file instead
                        // of being buffered whole in memory.
                        using (HttpResponseMessage fileResponse = await client.GetAsync(file.Path, HttpCompletionOption.ResponseHeadersRead))
                        using (var content = fileResponse.Content)
                        {
                            fileResponse.EnsureSuccessStatusCode();
                            using (var fileStream = File.Create(filePath))
                            {
                                await content.CopyToAsync(fileStream);
                                // The running total is the sum of written file lengths; with
                                // TotalSize 1000 and a first file of 250 bytes, the bar moves to
                                // 25.
                                downloadedSize += fileStream.Length;
                            }

                            DownloadProgress.Value = (double)downloadedSize / totalSize * 100;
                        }
                    }
                }
                else
                {
                    MessageBox.Show("Failed to retrieve file data.");
                }
            }
        }

        private static bool IsInsideFolder(string basePath, string candidatePath)
        {
            // The trailing separator stops a sibling such as gameclient3.3.5x from matching the
            // prefix of gameclient3.3.5; with root C:\g\gameclient3.3.5\, the path C:\g\other.exe
            // is rejected.
            string root = Path.GetFullPath(basePath).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(candidatePath);
            return full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private string GetDirectoryPathFromUrl(string url)
        {
            // The Uri constructor throws for a relative URL, so manifest paths must be absolute.
            Uri uri = new Uri(url);
            string[] segments = uri.Segments;
            if (segments.Length > 2)
            {
                return string.Join("\\", segments, 1, segments.Length - 2);
            }
            else
            {
                return string.Empty;
            }
        }
    }

    public class FileData
    {
        public int Indicator { get; set; }
        public long TotalSize { get; set; }
        public List<FileItem> Files { get; set; }
    }

    public class FileItem
    {
        public string Path { get; set; }
    }
}
