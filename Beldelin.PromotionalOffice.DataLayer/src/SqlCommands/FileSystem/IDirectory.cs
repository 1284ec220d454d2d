namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    using Csla;
    using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

    /// <summary>
    /// Repräsentiert Content Informationen eines Directory Knotens für die Ressource /Filesystem/{nodeid}
    /// </summary>
    public interface IDirectory : IDirectoryInfo
    {
        /// <summary>
        /// Holt das Datum der letzten Änderung
        /// </summary>
        SmartDate LastChangedAt { get; }

        /// <summary>
        /// Holt TimeStamp
        /// </summary>
        new byte[] Timestamp { get; }
    }
}
