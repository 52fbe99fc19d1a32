/*
 * Builds one zip archive from the files and folders listed in a job element, saves it to a
 * token-replaced target path, then deletes the sources flagged for deletion. The static
 * Successfull flag is reset to true at the start of RunJob, cleared by RunJob and by the delete
 * helpers whenever an entry fails, and returned by RunJob. Each entry is handled in its own try,
 * so a failing entry is logged as a warning and the rest still go into the archive or get deleted.
 */
using System;
using System.IO;
using Ionic.Zip;
using fensarex.Backup.Helper;
using fensarex.Backup.Helper.Extensions;
using fensarex.Backup.Objects;

namespace fensarex.Backup.Interfaces
{
    internal class ZipJob
    {
        /// <summary>
        /// Shared static state: the delete helpers clear it directly instead of throwing, and its
        /// value after RunJob is the result of the last run.
        /// </summary>
        public static Boolean Successfull { get; set; }

        public static Boolean RunJob(ZipJobElement job)
        {
            if (String.IsNullOrWhiteSpace(job.TargetFolderAndFileName))
                throw new ArgumentException("targetFolderAndFileName is null or empty!");

            var zipTargetFolderAndFileName = job.TargetFolderAndFileName.ReplaceTokens();

            // The target directory must already exist and is never created; a target with no
            // directory part also fails this check.
            if (!Directory.Exists(Path.GetDirectoryName(zipTargetFolderAndFileName)))
                throw new DirectoryNotFoundException(String.Format("Direcotry '{0}' not found", Path.GetDirectoryName(zipTargetFolderAndFileName)));

            try
            {
                Successfull = true;

                using (var zip = new Ionic.Zip.ZipFile())
                {
                    #region add files and folders

                    foreach (ZipAddFileElement fileElement in job.AddFileCollection)
                    {
                        try
                        {
                            addFile(fileElement, zip);
                        }
                        catch (Exception e)
                        {
                            Logging.WriteWarning("cannot add file '{0}': {1}\n{2}", fileElement.Source.ReplaceTokens(), e.Message, e.StackTrace);
                            Successfull = false;
                        }
                    }

                    foreach (ZipAddFolderElement folderElement in job.AddFolderCollection)
                    {
                        try
                        {
                            addFolder(folderElement, zip);
                        }
                        catch (Exception e)
                        {
                            Successfull = false;
                            Logging.WriteWarning("cannot add folder '{0}': {1}\n{2}", folderElement.Source, e.Message, e.StackTrace);
                        }
                    }

                    zip.Comment = string.Format("Zipfile was created in job '{0}' on {1}", job.Name, DateTime.Now);
                    Logging.WriteInformation("Saving zipfile '{0}'", zipTargetFolderAndFileName);
                    // An exception from Save leaves the using block for the outer catch, so the
                    // run returns false and no source is deleted.
                    zip.Save(zipTargetFolderAndFileName);
                    #endregion
                }

                #region delete files and folders

                // Sources are deleted only once the archive file exists, in the same order as they
                // were added.
                if (File.Exists(zipTargetFolderAndFileName))
                {
                    foreach (ZipAddFileElement fileElement in job.AddFileCollection)
                    {
                        try
                        {
                            deleteFile(fileElement, zipTargetFolderAndFileName);
                        }
                        catch (Exception e)
                        {
                            Successfull = false;
                            Logging.WriteWarning("cannot delete file '{0}': {1}\n{2}", fileElement.Source.ReplaceTokens(), e.Message, e.StackTrace);
                        }
                    }

                    foreach (ZipAddFolderElement folderElement in job.AddFolderCollection)
                    {
                        try
                        {
                            deleteFolder(folderElement, zipTargetFolderAndFileName);
                        }
                        catch (Exception e)
                        {
                            Successfull = false;
                            Logging.WriteWarning("cannot delete folder '{0}': {1}\n{2}", folderElement.Source, e.Message, e.StackTrace);
                        }
                    }
                }

                #endregion

                return Successfull;
            }
            catch (Exception e)
            {
                Logging.WriteError("while creating zip file '{0}': {1}\n{2}", job.Name, e.Message, e.StackTrace);
                Successfull = false;
                return Successfull;
            }
        }

        private static void addFile(ZipAddFileElement fileElement, Ionic.Zip.ZipFile zipFile)
        {
            if (fileElement.Source.IsNullOrEmpty())
                throw new ArgumentException("SourceFile is null or empty!");

            var source = fileElement.Source.ReplaceTokens();

            if (!File.Exists(source))
                throw new FileNotFoundException(String.Format("File '{0}' not found", source));

            Logging.WriteVerbose("Adding file '{0}' to zip", source);
            // An empty directory path puts the file at the archive root under its file name only.
            zipFile.AddFile(source, string.Empty);
        }

        private static void addFolder(ZipAddFolderElement folderElement, ZipFile zipFile)
        {
            if (folderElement.Source.IsNullOrEmpty())
                throw new ArgumentException("SourceFolder is null or empty!");

            // Folder sources are used as configured, without ReplaceTokens, unlike file sources.
            if (!Directory.Exists(folderElement.Source))
                throw new DirectoryNotFoundException(String.Format("Direcotry '{0}' not found", folderElement.Source));

            Logging.WriteVerbose("Adding folder '{0}' to zip", folderElement.Source);
            // The folder's contents go into the archive under a directory named after the folder's
            // last path segment.
            zipFile.AddDirectory(folderElement.Source, new DirectoryInfo(folderElement.Source).Name);
        }

        private static void deleteFile(ZipAddFileElement fileElement, String targetFolderAndFileName)
        {
            var source = fileElement.Source.ReplaceTokens();

            // Checked before validation, so entries without the Delete flag are skipped even when
            // their source is empty or missing. The comparison with the zip path is an exact
            // string comparison, so the archive is kept only when the source is written the same
            // way as the target.
            if (!fileElement.Delete || source == targetFolderAndFileName) // aoid deleting the zip target file
                return;

            if (fileElement.Source.IsNullOrEmpty())
                throw new ArgumentException("SourceFile is null or empty!");

            if (!File.Exists(source))
                throw new FileNotFoundException(String.Format("File '{0}' not found", source));

            Logging.WriteVerbose("Deleting files '{0}'", source);
            // A failing File.Delete is logged and clears the flag without throwing, while a
            // missing source throws to RunJob.
            try
            {
                File.Delete(source);
            }
            catch (Exception e)
            {
                Logging.WriteError("could not delete file '{0}': {1}\n{2}", source, e.Message, e.StackTrace);
                Successfull = false;
            }
        }

        private static void deleteFolder(ZipAddFolderElement folderElement, String targetFolderAndFileName)
        {
            if (!folderElement.Delete)
                return;

            if (folderElement.Source.IsNullOrEmpty())
                throw new ArgumentException("SourceFolder is null or empty!");

            if (!Directory.Exists(folderElement.Source))
                throw new DirectoryNotFoundException(String.Format("Direcotry '{0}' not found", folderElement.Source));

            Logging.WriteVerbose("Deleting folders and files in '{0}'", folderElement.Source);

            try
            {
                var sourceFolderInfo = new DirectoryInfo(folderElement.Source);
                // Deletes every file in the folder tree but leaves the folders themselves in
                // place.
                var files = sourceFolderInfo.GetFiles("*.*", SearchOption.AllDirectories);
                foreach (var fileInfo in files)
                {
                    // FullName is a full path, so the archive is skipped only when the target was
                    // given as the same full path.
                    if (fileInfo.FullName == targetFolderAndFileName)
                        continue;
                    try
                    {
                        fileInfo.Delete();
                    }
                    catch (Exception e)
                    {
                        Logging.WriteError("could not delete file '{0}': {1}\n{2}", fileInfo.Name, e.Message, e.StackTrace);
                        Successfull = false;
                    }
                }
            }
            catch (Exception e)
            {
                Logging.WriteError("could not delete folder '{0}': {1}\n{2}", folderElement.Source, e.Message, e.StackTrace);
                Successfull = false;
            }
        }

    }
}
