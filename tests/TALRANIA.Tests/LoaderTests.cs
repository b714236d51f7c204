/*
 * Checks the update loader and the repository list helpers. One test runs the loader as its own
 * mono process against two temporary folders. Its settings come from an app config file, and a
 * repo.xml is written from the source folder; the test then reads back the program folder's
 * assembly and its repo.xml. The other two tests call RepoTools' compare and download-completeness
 * steps directly on hand-built lists and check the state each entry ends in. Each test makes its
 * own folders under the temp path, so no two tests share files.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using BackgroundLoader;
using Xunit;

namespace TALRANIA.Tests
{
    public class LoaderTests
    {
        /// <summary>
        /// A GUID in the 32-digit N format makes the name unique, so parallel tests and repeated
        /// runs do not meet a folder that already exists.
        /// </summary>
        private static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "loader-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// Writes an empty assembly of the given name and version into the folder.
        /// </summary>
        private static void MakeAssembly(string folder, string name, string version)
        {
            AssemblyName assemblyName = new AssemblyName(name) { Version = new Version(version) };
            // With Save access and a directory argument, Save writes the file into that folder
            // rather than the working folder. The assembly has one module and no types, so only
            // its name and version matter to the tests.
            AssemblyBuilder builder = AppDomain.CurrentDomain.DefineDynamicAssembly(assemblyName, AssemblyBuilderAccess.Save, folder);
            builder.DefineDynamicModule(name, name + ".dll");
            builder.Save(name + ".dll");
        }

        private static RepoTools Entry(string name, string version)
        {
            return new RepoTools { AssemblyName = name, AssemblyVersion = new Version(version) };
        }

        [Fact]
        public void LoaderReplacesAnOlderAssemblyWithTheSourcesNewerOne()
        {
            string program = NewFolder();
            string source = NewFolder();
            // The loader is the assembly that holds RepoTools. It is copied under the executable
            // name that the config file beside it must match, so the process reads UpdateSource
            // and StartProgram from that file.
            string loader = typeof(RepoTools).Assembly.Location;
            File.Copy(loader, Path.Combine(program, "BackgroundLoader.exe"));
            File.WriteAllText(Path.Combine(program, "BackgroundLoader.exe.config"),
                "<configuration><appSettings>" +
                "<add key=\"UpdateSource\" value=\"" + source + "\" />" +
                "<add key=\"StartProgram\" value=\"/bin/true\" />" +
                "</appSettings></configuration>");
            MakeAssembly(program, "Quotes", "1.0.0.0");
            MakeAssembly(source, "Quotes", "2.1.0.0");
            // The source's repo.xml is built from the source folder's contents, which here are
            // Quotes 2.1.0.0.
            RepoTools.CreateRepoFile(source, Path.Combine(source, "repo.xml"));

            Process run = Process.Start(new ProcessStartInfo("mono", "BackgroundLoader.exe")
            {
                WorkingDirectory = program,
                UseShellExecute = false
            });

            // Waits at most 60 seconds, so a loader that never ends fails the assert instead of
            // hanging the test.
            Assert.True(run.WaitForExit(60000), "the loader did not end");
            Assert.Equal(new Version(2, 1, 0, 0), AssemblyName.GetAssemblyName(Path.Combine(program, "Quotes.dll")).Version);
            // Entries are keyed by file name with the .dll extension, not by bare assembly name.
            // Single also fails if the saved list holds Quotes.dll twice.
            RepoTools saved = RepoTools.LoadFromRepoFile(Path.Combine(program, "repo.xml")).Single(r => r.AssemblyName == "Quotes.dll");
            Assert.Equal(new Version(2, 1, 0, 0), saved.AssemblyVersion);
        }

        [Fact]
        public void CompareMarksLagUpdatedRemovedAndAddsNewSourceFiles()
        {
            Collection<RepoTools> local = new Collection<RepoTools>
            {
                Entry("Lagging.dll", "1.0.0.0"),
                Entry("Fetched.dll", "1.0.0.0"),
                Entry("Same.dll", "1.0.0.0"),
                Entry("Dropped.dll", "1.0.0.0")
            };
            Collection<RepoTools> source = new Collection<RepoTools>
            {
                Entry("LAGGING.dll", "1.1.0.0"),
                Entry("Fetched.dll", "2.0.0.0"),
                Entry("Same.dll", "1.0.0.0"),
                Entry("New.dll", "1.0.0.0")
            };
            Collection<RepoTools> downloaded = new Collection<RepoTools>
            {
                Entry("Lagging.dll", "1.0.5.0"),
                Entry("Fetched.dll", "2.0.0.0")
            };

            // EvaluateCompareRepo changes the local list in place. Lagging matches LAGGING
            // regardless of case; the source has 1.1 but only 1.0.5 was downloaded, so it stays
            // Lag. Fetched was downloaded at the source's 2.0, so it is Updated. Same is at the
            // source's version, so Equal. Dropped is absent from the source, so Removed. New is
            // only in the source, so it is appended last as Lag.
            RepoTools.EvaluateCompareRepo(local, source, downloaded);

            Assert.Equal(
                new[] { "Lagging.dll Lag", "Fetched.dll Updated", "Same.dll Equal", "Dropped.dll Removed", "New.dll Lag" },
                local.Select(r => r.AssemblyName + " " + r.LocalState));
        }

        [Fact]
        public void DownloadCompletenessPromotesOnlyFilesPresentAtTheVersion()
        {
            string folder = NewFolder();
            MakeAssembly(folder, "Present", "3.0.0.0");
            MakeAssembly(folder, "TooOld", "1.0.0.0");
            // Only three bytes long, so no assembly version can be read from it; the test expects
            // its entry to stay Lag.
            File.WriteAllBytes(Path.Combine(folder, "Truncated.dll"), new byte[] { 0x4D, 0x5A, 0x90 });
            Collection<RepoTools> local = new Collection<RepoTools>
            {
                Entry("Present.dll", "3.0.0.0"),
                Entry("TooOld.dll", "2.0.0.0"),
                Entry("Missing.dll", "1.0.0.0"),
                Entry("Truncated.dll", "1.0.0.0")
            };
            // Every entry starts as Lag, the state the compare test above shows for files still to
            // fetch.
            foreach (RepoTools entry in local)
                entry.LocalState = RepoTools.FileSyncState.Lag;

            // Returns false because some entries stay Lag. Present's file is at the listed 3.0 and
            // is promoted to Updated. TooOld's file is only 1.0 against 2.0, Missing has no file,
            // and Truncated cannot be read.
            Assert.False(RepoTools.EvaluateDownloadCompleteness(local, folder));
            Assert.Equal(
                new[] { RepoTools.FileSyncState.Updated, RepoTools.FileSyncState.Lag, RepoTools.FileSyncState.Lag, RepoTools.FileSyncState.Lag },
                local.Select(r => r.LocalState).ToArray());

            // Removing from the highest index down keeps the lower indexes pointing at the same
            // entries. Only Present, already Updated, remains, so the result turns true.
            local.RemoveAt(3);
            local.RemoveAt(2);
            local.RemoveAt(1);
            Assert.True(RepoTools.EvaluateDownloadCompleteness(local, folder));
        }
    }
}
