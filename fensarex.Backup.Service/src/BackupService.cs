using System.ServiceProcess;
using fensarex.Backup.Interfaces;

namespace fensarex.Backup.Service
{
    /// <summary>
    /// The Windows service "Backup Service": runs the configured backup jobs through
    /// <see cref="RunJobService"/> while it is started.
    /// </summary>
    public class BackupService : ServiceBase
    {
        private RunJobService runJobService;

        public BackupService()
        {
            ServiceName = "Backup Service";
        }

        public static void Main()
        {
            Run(new BackupService());
        }

        protected override void OnStart(string[] args)
        {
            runJobService = new RunJobService();
        }

        protected override void OnStop()
        {
            runJobService.Stop();
        }
    }
}
