/*
 * Uploads local files to an FTP server and deletes remote files there, driven by one job element
 * with host, root folder, optional credentials and lists of add and delete entries. RunJob handles
 * each add entry with addFile, then each delete entry either with deleteFile for one named file or
 * with deleteFiles, which lists the root folder, parses lines with parseFTPLine and deletes files
 * older than a cutoff that fit an optional wildcard. Every request is a fresh FtpWebRequest whose
 * URI comes from getUri. A failing entry is logged, marks the run failed and does not stop later
 * entries.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using fensarex.Backup.Helper;
using fensarex.Backup.Helper.Extensions;
using fensarex.Backup.Objects;

namespace fensarex.Backup.Interfaces
{
    internal class FTPJob
    {
        /// <summary>
        /// Matches Unix-style LIST lines: a type character (d directory, l link, - file), three
        /// permission triplets, a one-digit link count, owner, group, size, month name, day, an
        /// optional four-digit year, an optional hh:mm time, and the rest of the line as the name.
        /// Example: "-rw-r--r-- 1 owner group 1024 Jan 5 10:30 db.bak" gives dir "-", size 1024,
        /// month Jan, day 5, hour 10, minutes 30, name db.bak.
        /// </summary>
        private static readonly Regex unixStyle = new Regex(@"^(?<dir>[-dl])(?<ownerSec>[-r][-w][-x])(?<groupSec>[-r][-w][-x])(?<everyoneSec>[-r][-w][-x])\s+(?:\d)\s+(?<owner>\w+)\s+(?<group>\w+)\s+(?<size>\d+)\s+(?<month>\w+)\s+(?<day>\d{1,2})\s+(?<year>\d{4}\s)?((?<hour>\d{1,2}):(?<minutes>\d{1,2})\s)?(?<name>.*)$", RegexOptions.Multiline | RegexOptions.Compiled);
        /// <summary>
        /// This matches DOS-style listings such as "01-31-24  03:15PM  &lt;DIR&gt;  name", in any
        /// case. The year has one or two digits.
        /// </summary>
        private static readonly Regex winStyle = new Regex(@"^(?<month>\d{1,2})-(?<day>\d{1,2})-(?<year>\d{1,2})\s+(?<hour>\d{1,2}):(?<minutes>\d{1,2})(?<ampm>am|pm)\s+(?<dir>[<]dir[>])?\s+(?<size>\d+)?\s+(?<name>.*)$", RegexOptions.Multiline | RegexOptions.Compiled | RegexOptions.IgnoreCase);


        public static Boolean RunJob(FTPJobElement job)
        {
            // Both settings are checked before the try, so a missing host or root folder throws to
            // the caller instead of returning false.
            if (job.FTPHost.IsNullOrEmpty())
                throw new ArgumentException("FTPHost is null or empty!");

            if (job.RootFolder.IsNullOrEmpty())
                throw new ArgumentException("RootFolder is null or empty!");

            try
            {
                // Starts true and is only ever cleared, so the result is true only if every add
                // and delete entry finished without throwing.
                var successful = true;

                #region add files

                foreach (FTPAddElement fileToAdd in job.AddFileCollection)
                {
                    try
                    {
                        addFile(job, fileToAdd);
                    }
                    catch (Exception e)
                    {
                        Logging.WriteError("while adding file in ftp job '{0}': {1}\n{2}", job.Name, e.Message, e.StackTrace);
                        successful = false;
                    }
                }

                #endregion

                #region delete files

                foreach (FTPDeleteElement fileToDelete in job.DeleteFileCollection)
                {
                    try
                    {
                        // Exactly one selector must be set: a non-empty TargetFileName with a
                        // negative OlderThanXDays deletes one file, an empty name with
                        // OlderThanXDays of 0 or more runs the age search. Setting both, or
                        // neither, throws and marks the run failed.
                        if (fileToDelete.TargetFileName.IsNullOrEmpty() && fileToDelete.OlderThanXDays < 0 ||
                            !fileToDelete.TargetFileName.IsNullOrEmpty() && fileToDelete.OlderThanXDays >= 0)
                        {
                            throw new ConfigurationErrorsException("Specifiy either TargetFileName or OlderThanXDays");
                        }
                        // just delete one file
                        if (!fileToDelete.TargetFileName.IsNullOrEmpty())
                            deleteFile(job, fileToDelete);

                        // find files and delete ( with filters )
                        if (fileToDelete.OlderThanXDays >= 0)
                            deleteFiles(job, fileToDelete);
                    }
                    catch (Exception e)
                    {
                        Logging.WriteError("while deleting file in ftp job '{0}': {1}\n{2}", job.Name, e.Message, e.StackTrace);
                        successful = false;
                    }
                }

                #endregion

                return successful;
            }
            catch (Exception e)
            {
                Logging.WriteError("while doing ftp job '{0}': {1}\n{2}", job.Name, e.Message, e.StackTrace);
                return false;
            }
        }

        private static void addFile(FTPJobElement job, FTPAddElement fileToAdd)
        {
            if (fileToAdd.SourceFileName.IsNullOrEmpty())
                throw new FileNotFoundException("Soruce file name is null or empty");

            // The existence check runs on the token-replaced path, and that same path is uploaded
            // and optionally deleted afterwards.
            var sourceFile = fileToAdd.SourceFileName.ReplaceTokens();

            if (!File.Exists(sourceFile))
                throw new FileNotFoundException(String.Format("Soruce File '{0}' could not be found!", sourceFile));

            if (fileToAdd.TargetFileName.IsNullOrEmpty())
                throw new FileNotFoundException("Target file name is null or empty");

            var targetFile = fileToAdd.TargetFileName.ReplaceTokens();

            Uri serverUri = getUri(job.FTPHost, job.RootFolder, targetFile);


            Logging.WriteVerbose("Connecting to '{0}'", job.FTPHost);

            // If the created request is not an FtpWebRequest the method returns without an error,
            // and the source file is kept.
            var reqFTP = WebRequest.Create(serverUri) as FtpWebRequest;
            if (reqFTP == null)
                return;

            reqFTP.Method = "STOR";
            // KeepAlive false closes the control connection after this request, binary mode sends
            // the bytes unchanged, and the one-hour timeout of 3,600,000 ms is also applied to the
            // request stream below.
            reqFTP.KeepAlive = false;
            reqFTP.UseBinary = true;
            reqFTP.ReadWriteTimeout = 3600000;
            // Credentials are assigned only when both user name and password are non-blank;
            // otherwise the request carries none.
            if (!String.IsNullOrWhiteSpace(job.UserName) && !String.IsNullOrWhiteSpace(job.Password))
                reqFTP.Credentials = new NetworkCredential(job.UserName, job.Password);

            using (var s = reqFTP.GetRequestStream())
            {
                s.WriteTimeout = reqFTP.ReadWriteTimeout;

                using (var f = File.OpenRead(sourceFile))
                {
                    Logging.WriteVerbose("Uploading file '{0}' ({1})", sourceFile, f.Length.ToAutoSize());

                    // Copy the contents of the file to the request stream.
                    var bytesRead = 0;
                    var buffer = new Byte[1024];
                    // Copies in 1 KB chunks until Read returns 0; the final pass writes zero
                    // bytes, and an empty source file takes exactly one pass.
                    do
                    {
                        bytesRead = f.Read(buffer, 0, buffer.Length);

                        s.Write(buffer, 0, bytesRead);

                    } while (bytesRead != 0);
                }

                // The request stream is closed before GetResponse, so the upload is complete when
                // the server's status is read.
                s.Close();

                using (var response = reqFTP.GetResponse() as FtpWebResponse)
                {
                    if (response != null)
                        Logging.WriteVerbose("Upload File Complete, status {0}",
                                             response.StatusDescription.Trim());
                }
            }

            // delete source file?
            if (fileToAdd.DeleteSourceAfterProcessing)
                File.Delete(sourceFile);
        }

        private static void deleteFile(FTPJobElement job, FTPDeleteElement fileToDelete)
        {
            // The name goes through ReplaceTokens here as well, including names that deleteFiles
            // takes from a directory listing.
            var fileName = fileToDelete.TargetFileName.ReplaceTokens();
            Uri serverUri = getUri(job.FTPHost, job.RootFolder, fileName);

            Logging.WriteVerbose("Connecting to '{0}'", job.FTPHost);

            var reqFTP = WebRequest.Create(serverUri) as FtpWebRequest;
            if (reqFTP == null)
                return;

            reqFTP.Method = "DELE";
            if (!String.IsNullOrWhiteSpace(job.UserName) && !String.IsNullOrWhiteSpace(job.Password))
                reqFTP.Credentials = new NetworkCredential(job.UserName, job.Password);

            Logging.WriteInformation("try to delete file '{0}'", fileName);

            using (var response = reqFTP.GetResponse() as FtpWebResponse)
            {
                if (response != null)
                    Logging.WriteInformation("Delete status: {0}",
                                             response.StatusDescription.Trim());
            }
        }

        private static void deleteFiles(FTPJobElement job, FTPDeleteElement fileToDelete)
        {
            Logging.WriteVerbose("Connecting to '{0}'", job.FTPHost);
            Uri serverUri = getUri(job.FTPHost, job.RootFolder);

            var reqFTP = WebRequest.Create(serverUri) as FtpWebRequest;
            if (reqFTP == null)
                return;

            reqFTP.Method = "LIST";
            if (!String.IsNullOrWhiteSpace(job.UserName) && !String.IsNullOrWhiteSpace(job.Password))
                reqFTP.Credentials = new NetworkCredential(job.UserName, job.Password);

            var directory = new List<String>();

            // Every line is read and the LIST response disposed before any line is parsed, so the
            // DELE requests below run after the listing connection has closed.
            using (var response = reqFTP.GetResponse() as FtpWebResponse)
            {
                if (response == null)
                    return;

                using (var responseStream = response.GetResponseStream())
                {
                    using (var reader = new StreamReader(responseStream))
                    {
                        string line = reader.ReadLine();
                        while (!line.IsNullOrEmpty())
                        {
                            directory.Add(line);
                            line = reader.ReadLine();
                        }
                    }
                }

                Logging.WriteInformation("Directory List Complete, status {0}",
                                         response.StatusDescription.Trim());
            }

            if (directory.Count <= 0)
                return;

            foreach (var fileLine in directory)
            {
                try
                {
                    var match = parseFTPLine(fileLine);
                    // Directories are skipped by the Unix d flag or the Windows <DIR> marker in
                    // any case; entries flagged l for links are treated as files.
                    if (match.Groups["dir"].ToString() == "d" || match.Groups["dir"].ToString().ToUpperInvariant() == "<DIR>")
                        continue; // skip over directories

                    var name = match.Groups["name"].ToString();

                    // The parsed time is taken as local time.
                    // Entries without a year take the current year, so a December file listed in
                    // January can look as if it is in the future. Two-digit Windows years become
                    // four-digit ones; month names and the Windows AM/PM go through DateTime.Parse
                    // using the current culture.
                    var writeTime = DateTime.Parse(string.Format("{0}-{1}-{2} {3}:{4} {5}",
                                                                 (!match.Groups["year"].Value.IsNullOrEmpty() ? CultureInfo.CurrentCulture.Calendar.ToFourDigitYear(int.Parse(match.Groups["year"].Value)).ToString() : DateTime.Now.Year.ToString()),
                                                                 match.Groups["month"],
                                                                 match.Groups["day"],
                                                                 (!match.Groups["hour"].Value.IsNullOrEmpty() ? match.Groups["hour"].Value : "00"),
                                                                 (!match.Groups["minutes"].Value.IsNullOrEmpty() ? match.Groups["minutes"].Value : "00"),
                                                                 match.Groups["ampm"]
                                                       ));

                    // Example: with OlderThanXDays 7 the cutoff is now minus seven days and a file
                    // written exactly at the cutoff is deleted; with 0 every entry not dated after
                    // now qualifies.
                    if (writeTime <= DateTime.Now.AddDays(fileToDelete.OlderThanXDays * -1))
                    {
                        // check the search patterns
                        var matches = false;
                        if (!fileToDelete.SearchPattern.IsNullOrEmpty())
                        {
                            // The wildcard becomes an anchored, case-sensitive regex: dots are
                            // escaped, * becomes .* and ? becomes ., so "db_*.bak" turns into
                            // ^db_.*\.bak$ and matches db_full.bak. Other regex characters in the
                            // pattern keep their regex meaning. An empty pattern accepts every
                            // name.
                            var regex = new Regex(String.Format("^{0}$", fileToDelete.SearchPattern.ReplaceTokens().Replace(".", @"\.").Replace("*", ".*").Replace("?", ".")));
                            matches = regex.IsMatch(name);
                        }
                        else
                        {
                            matches = true;
                        }

                        if (!matches)
                            continue;
                        try
                        {
                            // Each deletion reuses deleteFile with a new element holding only the
                            // listed name; a failure is logged as a warning and does not mark the
                            // job as failed.
                            deleteFile(job,
                                       new FTPDeleteElement()
                                           {
                                               TargetFileName = name,
                                               Name = "customDeleteJob",
                                           });
                        }
                        catch (Exception e)
                        {
                            Logging.WriteWarning("Could not delete file '{0}': {1}\n{2}", name, e.Message, e.StackTrace);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Lines neither pattern recognises, and dates DateTime.Parse rejects, are only
                    // warned about; the remaining lines are still processed.
                    Logging.WriteWarning("Could not parse line '{0}': {1}\n{2}", fileLine, e.Message, e.StackTrace);
                }
            }
        }

        private static Uri getUri(String host, String rootFolder, String fileName = null)
        {
            if (fileName == null) fileName = string.Empty;

            // The root folder loses leading slashes and backslashes so Path.Combine does not treat
            // it as rooted and drop the host; backslashes are then turned into slashes for the
            // URI.
            var uri =
                new Uri(
                    Path.Combine(
                        host, rootFolder.TrimStart('/', '\\'),
                        fileName).Replace(@"\", "/"));

            // A host whose URI scheme is not ftp is rejected with UriFormatException.
            if (uri.Scheme != Uri.UriSchemeFtp)
                throw new UriFormatException(String.Format("Hostname '{0}' invalid", uri.ToString()));

            return uri;
        }

        private static Match parseFTPLine(String line)
        {
            // The Unix format is tried first, then the Windows format; a line matching neither
            // throws, and deleteFiles logs that as a warning.
            var match = unixStyle.Match(line);
            if (match.Success)
                return match;

            match = winStyle.Match(line);
            if (match.Success)
                return match;

            throw new Exception("Unkown Ftp.ListDirectoryDetails format");
        }
    }
}
