/*
 * Runs each job type's static RunJob on real local resources and checks the returned flag, the
 * files left behind, and which bad settings throw instead of returning false. The resources are a
 * zip archive in a temp folder, a shell script, an SMO server whose instance is a folder holding
 * database files, and loopback FTP servers over a served folder. Each test builds its element
 * objects in code rather than reading them from configuration.
 */
using System;
using System.IO;
using System.Linq;
using fensarex.Backup.Interfaces;
using fensarex.Backup.Objects;
using Ionic.Zip;
using Xunit;

namespace fensarex.Backup.Tests
{
    public class JobTests
    {
        internal static string Script(string folder, string name, string body)
        {
            string script = Path.Combine(folder, name);
            // The script starts with a /bin/sh line and is made executable with chmod, so it runs
            // directly only on a Unix-like system.
            File.WriteAllText(script, "#!/bin/sh\n" + body + "\n");
            // WaitForExit makes sure the mode is set before the script is returned and run.
            System.Diagnostics.Process.Start("chmod", "+x " + script).WaitForExit();
            return script;
        }

        [Fact]
        public void ZipJobArchivesFilesAndFoldersThenDeletesFlaggedSources()
        {
            string folder = ObjectsTests.TempFolder();
            string data = Directory.CreateDirectory(Path.Combine(folder, "data")).FullName;
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "b");
            File.WriteAllText(Path.Combine(data, "c.txt"), "c");
            // The {Date} token becomes the yyyyMMdd date, as the archive path read below shows.
            ZipJobElement job = new ZipJobElement { Name = "Zip", TargetFolderAndFileName = Path.Combine(folder, "{Date}.zip") };
            job.AddFileCollection.Add(new ZipAddFileElement { Name = "a", Source = Path.Combine(folder, "a.txt"), Delete = true });
            job.AddFileCollection.Add(new ZipAddFileElement { Name = "b", Source = Path.Combine(folder, "b.txt") });
            job.AddFileCollection.Add(new ZipAddFileElement { Name = "missing", Source = Path.Combine(folder, "missing.txt"), Delete = true });
            job.AddFolderCollection.Add(new ZipAddFolderElement { Name = "data", Source = data, Delete = true });

            // The missing source makes the job return false, yet the existing files are still
            // archived and the flagged ones deleted.
            Assert.False(ZipJob.RunJob(job));

            string zip = Path.Combine(folder, DateTime.Now.ToString("yyyyMMdd") + ".zip");
            using (ZipFile archive = ZipFile.Read(zip))
            {
                // Entries ending in "/" are folder entries and are left out. The folder's file is
                // stored under the folder's name, as data/c.txt.
                Assert.Equal(new[] { "a.txt", "b.txt", "data/c.txt" }, archive.EntryFileNames.Where(n => !n.EndsWith("/")).OrderBy(n => n));
            }

            Assert.False(File.Exists(Path.Combine(folder, "a.txt")));
            Assert.True(File.Exists(Path.Combine(folder, "b.txt")));
            // A flagged folder loses its files but the folder itself is kept.
            Assert.False(File.Exists(Path.Combine(data, "c.txt")));
            Assert.True(Directory.Exists(data));

            // the zip cannot be written: no source is deleted
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a");
            // The target is an existing folder, so the zip cannot be written. The run returns
            // false, and the source a.txt, rewritten just above, is not deleted.
            job.TargetFolderAndFileName = data;
            Assert.False(ZipJob.RunJob(job));
            Assert.True(File.Exists(Path.Combine(folder, "a.txt")));

            job.TargetFolderAndFileName = Path.Combine(folder, "no", "x.zip");
            // A target whose parent folder is missing throws instead of returning false.
            Assert.Throws<DirectoryNotFoundException>(() => ZipJob.RunJob(job));
        }

        [Fact]
        public void RunProcessJobRunsTheProgramWithItsArguments()
        {
            string folder = ObjectsTests.TempFolder();
            // The script writes all its arguments to out.txt in its own folder; Trim below drops
            // the newline that echo adds.
            string script = Script(folder, "dump.sh", "echo \"$@\" > \"$(dirname \"$0\")/out.txt\"");

            Assert.True(RunProcessJob.RunJob(new RunProcessElement { Name = "Dump", FileName = script, Arguments = "--all db1" }));
            Assert.Equal("--all db1", File.ReadAllText(Path.Combine(folder, "out.txt")).Trim());

            // A program that exits with a non-zero code makes the job return false.
            Assert.False(RunProcessJob.RunJob(new RunProcessElement { Name = "Fail", FileName = "/bin/false" }));
            // A missing FileName throws ArgumentException, and a FileName that names no file
            // throws FileNotFoundException.
            Assert.Throws<ArgumentException>(() => RunProcessJob.RunJob(new RunProcessElement { Name = "Dump" }));
            Assert.Throws<FileNotFoundException>(() => RunProcessJob.RunJob(new RunProcessElement { Name = "Dump", FileName = script + ".gone" }));
        }

        [Fact]
        public void DBBackupJobWritesTheDatabaseToADatedFile()
        {
            string instance = ObjectsTests.TempFolder();
            string target = Path.Combine(instance, "backups");
            // The database file's bytes are what the backup copies, so they are checked in the
            // result.
            File.WriteAllBytes(Path.Combine(instance, "Shop.mdf"), new byte[] { 1, 2, 3, 4 });
            DBBackupElement job = new DBBackupElement
            {
                Name = "Shop",
                ConnectionString = string.Format("Data Source={0};Initial Catalog=Shop;User Id=sa;Password=pw;", instance),
                DatabaseName = "Shop",
                TargetDirectory = target
            };

            string file;
            // The file name is the database name, then the date and the hour and minute, then
            // ".bak".
            Assert.True(DBBackupJob.RunJob(job, out file));
            Assert.Matches(@"Shop_\d{8}_\d{4}\.bak$", file);
            // The last 8 characters, the four time digits and ".bak", are left out of the
            // comparison, so a minute changing during the run cannot fail it.
            Assert.Equal(Path.Combine(target, string.Format("Shop_{0:yyyyMMdd_HHmm}.bak", DateTime.Now)).Substring(0, file.Length - 8), file.Substring(0, file.Length - 8));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(file));

            // a log backup backs up the transaction log
            File.WriteAllBytes(Path.Combine(instance, "Shop_log.ldf"), new byte[] { 5, 6 });
            // A log backup copies Shop_log.ldf instead and gives a file ending in .log.
            job.Method = DBBackupElement.BackupMethod.Log;
            Assert.True(DBBackupJob.RunJob(job, out file));
            Assert.EndsWith(".log", file);
            Assert.Equal(new byte[] { 5, 6 }, File.ReadAllBytes(file));

            job.ConnectionString = job.ConnectionString.Replace("Catalog=Shop", "Catalog=Gone");
            // With the catalog pointed at a database that has no file, the run returns false,
            // although DatabaseName still says Shop.
            Assert.False(DBBackupJob.RunJob(job, out file));
            job.ConnectionString = job.ConnectionString.Replace(instance, instance + "-missing");
            // An instance folder that does not exist makes the connection fail; this is reported
            // as false, not thrown.
            Assert.False(DBBackupJob.RunJob(job, out file));

            // A missing TargetDirectory or a missing connection string throws ArgumentException.
            Assert.Throws<ArgumentException>(() => DBBackupJob.RunJob(new DBBackupElement { Name = "x", ConnectionString = "c", DatabaseName = "d" }, out file));
            Assert.Throws<ArgumentException>(() => DBBackupJob.RunJob(new DBBackupElement { Name = "x", DatabaseName = "d", TargetDirectory = target }, out file));
        }

        [Fact]
        public void FTPJobUploadsAndDeletes()
        {
            string local = ObjectsTests.TempFolder();
            string served = ObjectsTests.TempFolder();
            string remote = Directory.CreateDirectory(Path.Combine(served, "backups")).FullName;
            using (LoopbackServer ftp = LoopbackServer.Ftp(served))
            {
                File.WriteAllText(Path.Combine(local, "up.zip"), "zip");
                foreach (string name in new[] { "byname.bak", "old.zip", "new.zip", "old.txt", "fresh.tmp" })
                {
                    File.WriteAllText(Path.Combine(remote, name), name);
                }

                // Only old.zip and old.txt are dated 60 days back; the other files keep the
                // current time.
                File.SetLastWriteTime(Path.Combine(remote, "old.zip"), DateTime.Now.AddDays(-60));
                File.SetLastWriteTime(Path.Combine(remote, "old.txt"), DateTime.Now.AddDays(-60));
                FTPJobElement job = new FTPJobElement { Name = "Ftp", FTPHost = "ftp://127.0.0.1:" + ftp.Port, RootFolder = "/backups", UserName = "backup", Password = "secret" };
                job.AddFileCollection.Add(new FTPAddElement { Name = "up", SourceFileName = Path.Combine(local, "up.zip"), TargetFileName = "up_{Date}.zip", DeleteSourceAfterProcessing = true });
                // This action deletes one file by name, the next deletes *.zip files older than 30
                // days, and the last deletes *.tmp files older than 0 days, which includes
                // fresh.tmp.
                job.DeleteFileCollection.Add(new FTPDeleteElement { Name = "by name", TargetFileName = "byname.bak" });
                job.DeleteFileCollection.Add(new FTPDeleteElement { Name = "old zips", OlderThanXDays = 30, SearchPattern = "*.zip" });
                job.DeleteFileCollection.Add(new FTPDeleteElement { Name = "all tmp", OlderThanXDays = 0, SearchPattern = "*.tmp" });

                Assert.True(FTPJob.RunJob(job));
                Assert.Equal("zip", File.ReadAllText(Path.Combine(remote, string.Format("up_{0:yyyyMMdd}.zip", DateTime.Now))));
                Assert.False(File.Exists(Path.Combine(local, "up.zip")));
                // Remaining on the server are new.zip, which is too recent, old.txt, which matches
                // no pattern, and the uploaded file.
                Assert.Equal(new[] { "new.zip", "old.txt", string.Format("up_{0:yyyyMMdd}.zip", DateTime.Now) }, Directory.GetFiles(remote).Select(Path.GetFileName).OrderBy(n => n));

                // both modes: logged, the job fails
                job = new FTPJobElement { Name = "Ftp", FTPHost = job.FTPHost, RootFolder = "backups", UserName = "backup", Password = "secret" };
                // An action that sets both a name and an age is rejected: the job returns false,
                // logs the message as spelled here, and new.zip stays.
                job.DeleteFileCollection.Add(new FTPDeleteElement { Name = "both", TargetFileName = "new.zip", OlderThanXDays = 3 });
                Assert.False(FTPJob.RunJob(job));
                Assert.True(File.Exists(Path.Combine(remote, "new.zip")));
                Assert.Contains("Specifiy either TargetFileName or OlderThanXDays", HelperTests.Read(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "log", "tests.log")));

                // Even with the age cleared, an http host makes the run return false, while a null
                // host throws ArgumentException.
                job.DeleteFileCollection["both"].OlderThanXDays = -1;
                job.FTPHost = "http://127.0.0.1:" + ftp.Port;
                Assert.False(FTPJob.RunJob(job));
                Assert.True(File.Exists(Path.Combine(remote, "new.zip")));
                job.FTPHost = null;
                Assert.Throws<ArgumentException>(() => FTPJob.RunJob(job));
            }

            // a Windows listing: the old file is found and deleted
            using (LoopbackServer ftp = LoopbackServer.WindowsFtp(served))
            {
                // Here the root folder is given without its leading slash, and the server lists
                // files in the Windows style; old.txt is still found by its age and deleted.
                FTPJobElement job = new FTPJobElement { Name = "Ftp", FTPHost = "ftp://127.0.0.1:" + ftp.Port, RootFolder = "backups", UserName = "backup", Password = "secret" };
                job.DeleteFileCollection.Add(new FTPDeleteElement { Name = "old txt", OlderThanXDays = 30, SearchPattern = "*.txt" });
                Assert.True(FTPJob.RunJob(job));
                Assert.Equal(new[] { "new.zip", string.Format("up_{0:yyyyMMdd}.zip", DateTime.Now) }, Directory.GetFiles(remote).Select(Path.GetFileName).OrderBy(n => n));
            }
        }
    }
}
