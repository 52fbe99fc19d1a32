namespace fensarex.Backup.GUI.Enumerations
{
    /// <summary>
    /// The actions that the menus, the tree's context menu and the error grid raise.
    /// </summary>
    internal enum ButtonAction
    {
        AddJob,
        AddDBBackupJob,
        AddRunProcessJob,
        AddZIPJob,
        AddFTPJob,
        AddDatabaseBackup,
        AddProcess,
        AddZIP,
        AddFTP,
        AddFTPFileUpload,
        AddFTPDeleteAction,
        AddZipFile,
        AddZipFolder,
        Remove,
        Save,
        ToggleService,
        SMTPSettings,
        OpenGUILogFile,
        OpenServiceLogFile,
        ClearLogFiles,
        Help,
        About,
        Exit,
        RowSelected
    }
}
