/*
 * Keeps a manifest of assemblies as XML: a repo root with one child element per assembly, named by
 * its file name and carrying version and status attributes. Each RepoTools is one entry, read by
 * the element constructor and written by AppendTo. CreateRepoFile builds a manifest from a folder,
 * while SaveToRepoFile and LoadFromRepoFile write and read collections. EvaluateCompareRepo marks
 * local entries against source and downloaded ones, and EvaluateDownloadCompleteness then promotes
 * lagging entries found in a download folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Xml;

namespace BackgroundLoader
{
    public class RepoTools
    {
        /// <summary>
        /// The state names are what AppendTo writes and the element constructor parses back.
        /// </summary>
        public enum FileSyncState
        {
            Unknown = 0,
            Equal = 1,
            Lag = 2,
            Updated = 3,
            Removed = 4
        }

        const string strVer = "version";

        const string strSta = "status";

        const string strRot = "repo";

		private string assemblyName;

		public string AssemblyName
		{
			get
			{
				return this.assemblyName;
			}
			set
			{
				this.assemblyName = value;
			}
		}

		private System.Version assemblyVersion;

		public System.Version AssemblyVersion
		{
			get
			{
				return this.assemblyVersion;
			}
			set
			{
				this.assemblyVersion = value;
			}
		}

		private RepoTools.FileSyncState localState = RepoTools.FileSyncState.Unknown;

		public RepoTools.FileSyncState LocalState
		{
			get
			{
				return this.localState;
			}
			set
			{
				this.localState = value;
			}
		}

        public RepoTools()
        {
        }

        /// <summary>
        /// Both attributes must be present. Enum.Parse accepts a state name or its number, so
        /// status "2" also gives Lag.
        /// </summary>
        public RepoTools(XmlElement node)
        {
            assemblyName = node.Name;
            assemblyVersion = new Version(node.Attributes[strVer].Value);
            localState = (FileSyncState)Enum.Parse(typeof(FileSyncState), node.Attributes[strSta].Value);
        }

        /// <summary>
        /// The copy shares the immutable Version object, so later state changes on either side stay
        /// separate.
        /// </summary>
        public RepoTools(RepoTools source)
        {
            assemblyName = source.assemblyName;
            assemblyVersion = source.assemblyVersion;
            localState = source.localState;
        }

        public void AppendTo(XmlElement root)
        {
            // The element comes from the root's own document, since XmlDocument only appends nodes
            // it created.
            var e = root.OwnerDocument.CreateElement(assemblyName);
            e.Attributes.Append(root.OwnerDocument.CreateAttribute(strVer)).Value = assemblyVersion.ToString();
            e.Attributes.Append(root.OwnerDocument.CreateAttribute(strSta)).Value = localState.ToString();
            root.AppendChild(e);
        }

        #region Repo Scripts

        public static bool CreateRepoFile(string folderPath, string repoXmlFileName)
        {
            // When the folder exists, a manifest is written even if no assembly was found, with
            // version 0.0.0.0.
            if (!Directory.Exists(folderPath)) return false;

            var xdoc = new XmlDocument();
            var root = xdoc.CreateElement(strRot);
            xdoc.AppendChild(root);

            var files = Directory.GetFiles(folderPath);
            int ver_major = 0;
            int ver_minor = 0;
            int ver_revision = 0;
            int ver_build = 0;
            for (int i = 0; i < files.Length; i++)
            {
                var extension = Path.GetExtension(files[i]).ToLower();
                if (extension != ".exe" && extension != ".dll") continue;

                // A file whose assembly name cannot be read, such as a native DLL, is skipped and
                // adds nothing to the sum.
                try
                {
                    var entry = new RepoTools();
                    entry.AssemblyName = Path.GetFileName(files[i]);
                    entry.localState = FileSyncState.Unknown;

                    // Reading the name alone loads nothing and leaves the file on disk unlocked.
                    entry.AssemblyVersion = System.Reflection.AssemblyName.GetAssemblyName(files[i]).Version;

                    entry.AppendTo(root);

                    ver_major += entry.AssemblyVersion.Major;
                    ver_minor += entry.AssemblyVersion.Minor;
                    ver_revision += entry.AssemblyVersion.Revision;
                    ver_build += entry.AssemblyVersion.Build;
                }
                catch { }
            }
            var repoVersion = new Version(ver_major, ver_minor, ver_build, ver_revision);
            root.Attributes.Append(xdoc.CreateAttribute(strVer)).Value = repoVersion.ToString();

            xdoc.Save(repoXmlFileName);

            return true;
        }

        /// <summary>
        /// Writes entries with their current states but no root version attribute, replacing any
        /// existing file.
        /// </summary>
        public static void SaveToRepoFile(Collection<RepoTools> saved, string repoXmlFileName)
        {
            XmlDocument xdoc = new XmlDocument();
            var root = xdoc.CreateElement(strRot);
            xdoc.AppendChild(root);

            for (int i = 0; i < saved.Count; i++)
            {
                saved[i].AppendTo(root);
            }

            xdoc.Save(repoXmlFileName);
        }

        public static Collection<RepoTools> LoadFromRepoFile(string repoXmlFilePath)
        {
            // With no file, every source entry later counts as new in EvaluateCompareRepo.
            if (File.Exists(repoXmlFilePath) == false) return new Collection<RepoTools>();

            var xdoc = new XmlDocument();
            xdoc.Load(repoXmlFilePath);

            var list = new List<RepoTools>();
            var root = xdoc[strRot];
            // Each child of the root is cast to an element; the root version attribute is ignored.
            for (int i = 0; i < root.ChildNodes.Count; i++)
            {
                list.Add(new RepoTools((XmlElement)root.ChildNodes[i]));
            }

            return new Collection<RepoTools>(list);
        }

        /// <summary>
        /// Rewrites localRepo in place: all states are recomputed and source assemblies unknown
        /// locally are appended. Names compare without case; dloadedRepo may be null.
        /// </summary>
        public static void EvaluateCompareRepo(Collection<RepoTools> localRepo, Collection<RepoTools> sourceRepo, Collection<RepoTools> dloadedRepo)
        {
            var plusList = new List<RepoTools>();

            for (int i = 0; i < localRepo.Count; i++)
            {
                // Reset first so that entries no source entry matches are still Unknown at the end
                // and become Removed.
                localRepo[i].LocalState = FileSyncState.Unknown;
            }

            for (int i = 0; i < sourceRepo.Count; i++)
            {
                bool has = false;
                for (int j = 0; j < localRepo.Count; j++)
                {
                    if (sourceRepo[i].AssemblyName.ToLower() == localRepo[j].AssemblyName.ToLower())
                    {
                        has = true;
                        if (sourceRepo[i].AssemblyVersion > localRepo[j].AssemblyVersion)
                        {
                            localRepo[j].LocalState = FileSyncState.Lag;
                            if (dloadedRepo != null)
                            {
                                for (int k = 0; k < dloadedRepo.Count; k++)
                                {
                                    if (sourceRepo[i].AssemblyName.ToLower() == dloadedRepo[k].AssemblyName.ToLower() &&
                                        sourceRepo[i].AssemblyVersion == dloadedRepo[k].AssemblyVersion)
                                    {
                                        localRepo[j].LocalState = FileSyncState.Updated;
                                        break;
                                    }
                                }
                            }
                        }
                        else
                        {
                            localRepo[j].LocalState = FileSyncState.Equal;
                        }
                    }
                }
                // A source assembly missing locally is added as Updated if already downloaded at
                // its exact version, else as Lag.
                if (has == false && dloadedRepo != null)
                {
                    //look in dloadedRepo
                    for (int j = 0; j < dloadedRepo.Count; j++)
                    {
                        if (sourceRepo[i].AssemblyName.ToLower() == dloadedRepo[j].AssemblyName.ToLower() &&
                            sourceRepo[i].AssemblyVersion == dloadedRepo[j].AssemblyVersion)
                        {
                            //add as new repo
                            var repoAdd = new RepoTools(sourceRepo[i]);
                            repoAdd.LocalState = FileSyncState.Updated;
                            plusList.Add(repoAdd);
                            has = true;
                            break;
                        }
                    }
                }
                if (has == false)
                {
                    //add as new repo
                    var repoAdd = new RepoTools(sourceRepo[i]);
                    repoAdd.LocalState = FileSyncState.Lag;
                    plusList.Add(repoAdd);
                }
            }

            for (int j = 0; j < localRepo.Count; j++)
            {
                if (localRepo[j].LocalState == FileSyncState.Unknown) localRepo[j].LocalState = FileSyncState.Removed;
            }

            // New entries are held back until now so the matching loops never see them and the
            // Removed pass skips them.
            for (int i = 0; i < plusList.Count; i++)
            {
                localRepo.Add(plusList[i]);
            }
        }

        /// <summary>
        /// Only BadImageFormatException is caught, so other read errors reach the caller.
        /// </summary>
        public static bool IsExists(RepoTools entry, string folderPath)
        {
            // The file path is built by plain concatenation, so the folder needs a trailing
            // separator.
            if (folderPath.EndsWith(Path.DirectorySeparatorChar.ToString()) == false) folderPath += Path.DirectorySeparatorChar;
            if (File.Exists(folderPath + entry.AssemblyName) == false) return false;

            // A file at the required version or newer counts as present; one that is no assembly
            // does not. Reading the name alone loads nothing and leaves the file unlocked.
            try
            {
                if (System.Reflection.AssemblyName.GetAssemblyName(folderPath + entry.AssemblyName).Version <
                    entry.AssemblyVersion) return false;
            }
            catch (BadImageFormatException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Promotes each Lag entry found in the download folder to Updated and leaves other states
        /// alone. Returns false if any Lag entry is still missing, yet found ones are promoted
        /// anyway; an empty collection gives true.
        /// </summary>
        public static bool EvaluateDownloadCompleteness(Collection<RepoTools> local, string downloadedFolder)
        {
            bool r = true;
            for (int i = 0; i < local.Count; i++)
            {
                if (local[i].LocalState == FileSyncState.Lag)
                {
                    if (IsExists(local[i], downloadedFolder) == true)
                    {
                        local[i].LocalState = FileSyncState.Updated;
                    }
                    else
                        r = false;
                }
            }

            return r;
        }

        #endregion
    }
}
