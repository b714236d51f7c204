/*
 * Runs once the loader window is shown. A background thread brings the program folder up to date
 * from the UpdateSource setting, then starts the StartProgram setting's file whatever the update's
 * outcome. The update works from three lists loaded through RepoTools: the installed one kept in
 * repo.xml, one built from the download folder, and the source's repo.xml fetched into that
 * folder. It downloads each entry marked Lag, copies into the program folder each entry then
 * marked Updated, and saves the installed list. Label and bar change only through ShowStatus,
 * which posts to the UI thread.
 */
using System;
using System.Collections.ObjectModel;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;
using System.Windows.Forms;

namespace BackgroundLoader
{
    /// <summary>
    /// Brings the program's folder up to date from the update source, then starts the program.
    /// </summary>
    public partial class frmLoader : Form
    {
        const string RepoFileName = "repo.xml";
        const string DownloadFolderName = "download";
        const string DownloadedRepoFileName = "downloaded.xml";

        /// <summary>
        /// Base directory of the running loader; the installed files, repo.xml and the download
        /// subfolder all live here.
        /// </summary>
        private string programFolder = AppDomain.CurrentDomain.BaseDirectory;

        public frmLoader()
        {
            InitializeComponent();
        }

        private void frmLoader_Shown(object sender, EventArgs e)
        {
            // Started from Shown, not from the constructor, because ShowStatus calls BeginInvoke,
            // which needs the form's window handle to exist. As a background thread it does not
            // keep the process alive once the foreground threads end.
            Thread worker = new Thread(UpdateAndStart);
            worker.IsBackground = true;
            worker.Start();
        }

        private void frmLoader_FormClosed(object sender, FormClosedEventArgs e)
        {
            Program.IsRunning = false;
        }

        private void UpdateAndStart()
        {
            // Any failure of the update is caught here so the program is still started below,
            // including a missing UpdateSource setting, which reaches Contains as null. The
            // two-second pauses leave the message readable.
            try
            {
                Update(ConfigurationManager.AppSettings["UpdateSource"]);
            }
            catch (WebException ex)
            {
                ShowStatus("The update source cannot be reached (" + ex.Message + "). Starting with the files at hand.", 0, 0);
                Thread.Sleep(2000);
            }
            catch (Exception ex)
            {
                ShowStatus("Update failed: " + ex.Message + ". Starting with the files at hand.", 0, 0);
                Thread.Sleep(2000);
            }

            try
            {
                ShowStatus("Starting the program...", 0, 0);
                Process.Start(Path.Combine(programFolder, ConfigurationManager.AppSettings["StartProgram"]));
            }
            catch (Exception ex)
            {
                ShowStatus("The program could not be started: " + ex.Message, 0, 0);
                Thread.Sleep(2000);
            }

            Program.IsRunning = false;
        }

        private void Update(string source)
        {
            // A source without a scheme is taken as a folder relative to the program folder, e.g.
            // "updates" becomes the "updates" subfolder; Path.Combine leaves an absolute path as
            // it is.
            if (!source.Contains("://"))
                source = Path.Combine(programFolder, source);

            string repoFile = Path.Combine(programFolder, RepoFileName);
            // repo.xml is built from the program folder only when it is absent; after that it is
            // kept by the save at the end of this method.
            if (!File.Exists(repoFile))
            {
                ShowStatus("Listing the installed files...", 0, 0);
                RepoTools.CreateRepoFile(programFolder, repoFile);
            }
            Collection<RepoTools> local = RepoTools.LoadFromRepoFile(repoFile);

            string downloadFolder = Path.Combine(programFolder, DownloadFolderName);
            Directory.CreateDirectory(downloadFolder);
            string downloadedRepoFile = Path.Combine(downloadFolder, DownloadedRepoFileName);
            // The download folder's list is rebuilt on every run, so files left there by an
            // earlier run take part in the comparison.
            RepoTools.CreateRepoFile(downloadFolder, downloadedRepoFile);
            Collection<RepoTools> downloaded = RepoTools.LoadFromRepoFile(downloadedRepoFile);

            ShowStatus("Reading the update source...", 0, 0);
            // The source's repo.xml lands in the download folder, apart from the installed
            // repo.xml, and must be there before the comparison below reads it.
            Fetch(source, RepoFileName, downloadFolder);
            Collection<RepoTools> sourceRepo = RepoTools.LoadFromRepoFile(Path.Combine(downloadFolder, RepoFileName));

            RepoTools.EvaluateCompareRepo(local, sourceRepo, downloaded);

            int lagging = 0;
            for (int i = 0; i < local.Count; i++)
                if (local[i].LocalState == RepoTools.FileSyncState.Lag)
                    lagging++;

            // done counts fetched files and ends equal to lagging, so the install steps show a
            // full bar. With three lagging files the bar reads 0/3, 1/3 and 2/3 while downloading
            // and 3/3 while installing.
            int done = 0;
            for (int i = 0; i < local.Count; i++)
            {
                if (local[i].LocalState != RepoTools.FileSyncState.Lag)
                    continue;

                ShowStatus("Downloading " + local[i].AssemblyName + "...", done, lagging);
                // A failed download throws out of Update, so on that run nothing is installed and
                // repo.xml is not saved.
                Fetch(source, local[i].AssemblyName, downloadFolder);
                done++;
            }

            RepoTools.EvaluateDownloadCompleteness(local, downloadFolder);

            for (int i = 0; i < local.Count; i++)
            {
                if (local[i].LocalState != RepoTools.FileSyncState.Updated)
                    continue;

                ShowStatus("Installing " + local[i].AssemblyName + "...", done, lagging);
                // Overwrites the installed file with the downloaded file of the same name.
                File.Copy(Path.Combine(downloadFolder, local[i].AssemblyName), Path.Combine(programFolder, local[i].AssemblyName), true);
                // The recorded version is the source's for the same name, compared without case.
                // With no match it stays unchanged; with several matches the last one wins.
                for (int j = 0; j < sourceRepo.Count; j++)
                    if (sourceRepo[j].AssemblyName.ToLower() == local[i].AssemblyName.ToLower())
                        local[i].AssemblyVersion = sourceRepo[j].AssemblyVersion;
                local[i].LocalState = RepoTools.FileSyncState.Equal;
            }

            RepoTools.SaveToRepoFile(local, repoFile);
            ShowStatus("Up to date.", lagging, lagging);
        }

        /// <summary>
        /// Copies one file of the source, a folder or a URL, into the target folder.
        /// </summary>
        private static void Fetch(string source, string fileName, string targetFolder)
        {
            using (WebClient client = new WebClient())
            {
                client.DownloadFile(new Uri(source.TrimEnd('/', '\\') + "/" + fileName), Path.Combine(targetFolder, fileName));
            }
        }

        private void ShowStatus(string text, int value, int maximum)
        {
            // BeginInvoke queues the change on the UI thread and returns at once. Maximum is set
            // before Value so the value is never outside the bar's range, e.g. 0 and 0 while there
            // is nothing to count.
            BeginInvoke((MethodInvoker)delegate
            {
                lblStatus.Text = text;
                pbProgress.Maximum = maximum;
                pbProgress.Value = value;
            });
        }
    }
}
