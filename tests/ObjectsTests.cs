/*
 * Tests the backup configuration section and its validation. A format template holding one job
 * with one step of each kind is filled with a unique temp folder and an FTP port, written to disk
 * and opened as a mapped exe configuration. The round-trip test changes values and collections,
 * saves, reopens the file and checks what persisted. The other two tests check validation:
 * section.Validate reports every failing element in a ValidationException, and Validation.Validate
 * is run on single elements; loopback FTP servers and unused ports make connection checks pass or
 * fail. The template and helpers are internal because RunJobServiceTests reuses them.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using fensarex.Backup.Objects;
using fensarex.Backup.Objects.Helper;
using fensarex.Backup.Objects.ValidationObjects;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Xunit;

namespace fensarex.Backup.Tests
{
    public class ObjectsTests
    {
        /// <summary>
        /// {0} takes the test folder and {1} the FTP port; doubled braces survive string.Format as
        /// a literal {Date}, so folder /tmp/x gives "/tmp/x/{Date}.zip".
        /// </summary>
        internal const string OneJobOfEveryKind = @"<?xml version=""1.0"" encoding=""utf-8""?>
<configuration>
  <configSections>
    <section name=""backupConfiguration"" type=""fensarex.Backup.Objects.BackupConfiguration, fensarex.Backup.Objects"" />
  </configSections>
  <backupConfiguration>
    <backupJobs>
      <add name=""Nightly"" startJobAt=""02:30"" attachLogFile=""true"" sendResultMailTo=""admin@example.com"">
        <dbBackupJobs><add name=""Shop"" connectionString=""Data Source={0};Initial Catalog=Shop;User Id=sa;Password=pw;"" databaseName=""Shop"" targetDirectory=""{0}"" method=""Incremental"" statementTimeout=""30"" /></dbBackupJobs>
        <runProcessJobs><add name=""Dump"" fileName=""/bin/true"" arguments=""-x"" waitSecondsToComplete=""1"" /></runProcessJobs>
        <zipJobs><add name=""Zip"" targetFolderAndFileName=""{0}/{{Date}}.zip""><files><add name=""File"" source=""{0}/a.txt"" delete=""true"" /></files><folders><addFolder name=""Folder"" source=""{0}"" /></folders></add></zipJobs>
        <ftpJobs><add name=""Ftp"" ftpHost=""ftp://127.0.0.1:{1}"" rootFolder=""backups"" userName=""backup"" password=""secret""><addFiles><add name=""Up"" sourceFileName=""{0}/{{Date}}.zip"" targetFileName=""{{Date}}.zip"" deleteSourceAfterProcessing=""true"" /></addFiles><deleteFiles><add name=""Old"" olderThanXDays=""7"" searchPattern=""*.zip"" /></deleteFiles></add></ftpJobs>
      </add>
    </backupJobs>
  </backupConfiguration>
</configuration>";

        /// <summary>
        /// Opens any file as a configuration, so tests never read or change the test process's own
        /// config file.
        /// </summary>
        internal static Configuration Open(string file)
        {
            return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = file }, ConfigurationUserLevel.None);
        }

        /// <summary>
        /// Each call makes a new folder named by a 32-digit GUID with no dashes, so tests never
        /// share files.
        /// </summary>
        internal static string TempFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), "fensarex-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            return folder;
        }

        /// <summary>
        /// The backups subfolder is made inside the folder the FTP server serves. Port 21 is only a
        /// placeholder for tests that start no server.
        /// </summary>
        internal static Configuration Load(string folder, int ftpPort = 21)
        {
            string file = Path.Combine(folder, "test.config");
            Directory.CreateDirectory(Path.Combine(folder, "backups"));
            File.WriteAllText(file, string.Format(OneJobOfEveryKind, folder, ftpPort));
            return Open(file);
        }

        [Fact]
        public void ConfigurationRoundTrip()
        {
            string folder = TempFolder();
            Configuration config = Load(folder);
            BackupConfiguration section = (BackupConfiguration)config.GetSection("backupConfiguration");
            BackupJobElement job = section.BackupJobsCollection["Nightly"];
            Assert.Equal(DBBackupElement.BackupMethod.Incremental, job.DBBackupJobsCollection["Shop"].Method);
            // A new delete element defaults OlderThanXDays to -1, so the 0 set below must persist
            // as a real value.
            Assert.Equal(-1, new FTPDeleteElement().OlderThanXDays);

            job.StartJobAt = "03:45";
            job.ZipJobsCollection["Zip"].AddFolderCollection.Add(new ZipAddFolderElement { Name = "More", Source = "/srv", Delete = true });
            job.FTPJobsCollection["Ftp"].DeleteFileCollection["Old"].OlderThanXDays = 0;
            job.RunProcessJobsCollection.Remove(job.RunProcessJobsCollection["Dump"]);
            // Removing an element the collection does not hold must not throw.
            job.RunProcessJobsCollection.Remove(new RunProcessElement { Name = "not held" });
            // Replaces the whole run-process collection; after reloading it must hold only the Tar
            // entry.
            RunProcessSection processes = new RunProcessSection();
            processes.Add(new RunProcessElement { Name = "Tar", FileName = "/bin/tar", WaitSecondsToComplete = 5 });
            job.RunProcessJobsCollection = processes;
            section.BackupJobsCollection.Add(new BackupJobElement { Name = "Weekly", Enabled = false, StartJobAt = "04:00" });
            // Modified mode writes only the values and elements changed above.
            config.Save(ConfigurationSaveMode.Modified);

            BackupConfiguration reread = (BackupConfiguration)Open(Path.Combine(folder, "test.config")).GetSection("backupConfiguration");
            BackupJobElement again = reread.BackupJobsCollection["Nightly"];
            Assert.Equal("03:45", again.StartJobAt);
            // The folder added in code follows the one from the file, so element order is kept.
            Assert.Equal(new[] { "Folder", "More" }, again.ZipJobsCollection["Zip"].AddFolderCollection.Cast<ZipAddFolderElement>().Select(f => f.Name));
            Assert.True(again.ZipJobsCollection["Zip"].AddFolderCollection["More"].Delete);
            // {Date} is stored as written; the save does not expand it.
            Assert.Equal("{Date}.zip", again.FTPJobsCollection["Ftp"].AddFileCollection["Up"].TargetFileName);
            Assert.Equal(0, again.FTPJobsCollection["Ftp"].DeleteFileCollection["Old"].OlderThanXDays);
            Assert.Equal("/bin/tar", again.RunProcessJobsCollection.Cast<RunProcessElement>().Single().FileName);
            Assert.Equal("Shop", again.DBBackupJobsCollection["Shop"].DatabaseName);
            Assert.False(reread.BackupJobsCollection["Weekly"].Enabled);

            // a save without changes keeps the jobs
            config = Open(Path.Combine(folder, "test.config"));
            // Two jobs: Nightly from the template and Weekly added before the first save.
            Assert.Equal(2, ((BackupConfiguration)config.GetSection("backupConfiguration")).BackupJobsCollection.Count);
            config.Save(ConfigurationSaveMode.Modified);
            Assert.Equal(2, ((BackupConfiguration)Open(Path.Combine(folder, "test.config")).GetSection("backupConfiguration")).BackupJobsCollection.Count);
        }

        [Fact]
        public void ValidateNamesEachFailingElementAndField()
        {
            string folder = TempFolder();
            using (LoopbackServer ftp = LoopbackServer.Ftp(folder))
            {
                BackupConfiguration section = (BackupConfiguration)Load(folder, ftp.Port).GetSection("backupConfiguration");
                BackupJobElement job = section.BackupJobsCollection["Nightly"];
                // With RootFolder "/backups" and a live server the section is valid, so this first
                // Validate must not throw.
                job.FTPJobsCollection["Ftp"].RootFolder = "/backups";
                section.Validate();

                // One malformed address in the comma-separated list makes the whole field fail.
                job.SendResultMailTo = "admin@example.com, broken";
                job.ZipJobsCollection["Zip"].TargetFolderAndFileName = Path.Combine(folder, "missing", "x.zip");
                // FreePort releases its port with nothing listening on it, so the FTP connection
                // check fails.
                job.FTPJobsCollection["Ftp"].FTPHost = "ftp://127.0.0.1:" + LoopbackServer.FreePort();

                // The error list is read from the exception's Data under the key "errors".
                ValidationException exception = Assert.Throws<ValidationException>(() => section.Validate());
                var errors = (System.Collections.Generic.List<ValidationError>)exception.Data["errors"];
                // One error for each failing element in job, zip, FTP order, each referring to the
                // element object itself.
                Assert.Equal(new object[] { job, job.ZipJobsCollection["Zip"], job.FTPJobsCollection["Ftp"] }, errors.Select(e => e.ReferenceItem));
                // The FTP connection failure is reported with the element's type name as the
                // field, not a property name.
                Assert.Equal(new[] { "Nightly/SendResultMailTo", "Zip/TargetFolderAndFileName", "Ftp/FTPJobElement" },
                    errors.SelectMany(e => e.Items).Select(i => i.Element + "/" + i.Field));
                Assert.All(errors, e => Assert.Same(e.ReferenceItem, e.Items.Single().Item));
            }
        }

        [Fact]
        public void ValidatorRules()
        {
            string folder = TempFolder();
            Func<object, bool> valid = element => Validation.Validate(element).IsValid;

            // Addresses are split on commas with spaces trimmed, and the empty entry from ",," is
            // skipped rather than failing.
            Assert.True(valid(new BackupJobElement { Name = "j", SendResultMailTo = "ab@bc.de, c@example.org,,d@mail.com" }));
            // An address whose domain lacks a top-level part is rejected.
            Assert.False(valid(new BackupJobElement { Name = "j", SendResultMailTo = "ab@bc.de, c@example" }));
            Assert.False(valid(new BackupJobElement { Name = "j", SendResultMailTo = " " }));

            // Surrounding spaces are trimmed before the target's folder is checked, so this path
            // passes.
            Assert.True(valid(new ZipJobElement { Name = "z", TargetFolderAndFileName = " " + Path.Combine(folder, "x.zip") + " " }));
            Assert.False(valid(new ZipJobElement { Name = "z", TargetFolderAndFileName = Path.Combine(folder, "no", "x.zip") }));
            // A zip job without a target fails.
            Assert.False(valid(new ZipJobElement { Name = "z" }));

            // A host that does not use the ftp scheme fails.
            Assert.False(valid(new FTPJobElement { Name = "f", FTPHost = "http://127.0.0.1", RootFolder = "/" }));
            Assert.False(valid(new FTPJobElement { Name = "f", FTPHost = "ftp://127.0.0.1" }));
            var results = Validation.Validate(new FTPJobElement { Name = "f", FTPHost = "ftp://127.0.0.1:" + LoopbackServer.FreePort(), RootFolder = "backups" });
            // An unreachable port yields exactly one result, with this message.
            Assert.Equal("The String 'FTPJobElement' is NULL or empty", results.Single().Message);
        }
    }
}
