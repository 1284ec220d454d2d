namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    using System;

    using Csla;

    /// <summary>
    /// Child content Informationen für die Ressource /Filesystem/{nodeid}
    /// </summary>
    public interface IChild
    {
        /// <summary>
        /// Holt die node id
        /// </summary>
        Guid TreeNodeId { get; }

        /// <summary>
        /// Holt die Knoten Art
        /// Price TreeNodeType 16 
        /// Order TreeNodeType 1
        /// Promotion TreeNodeType 0
        /// Upload TreeNodeType 17
        /// Product Class Tree (PCT) TreeNodeType 4
        /// ProdcatGroup TreeNodeType 3
        /// </summary>
        int TreeNodeType { get; }

        /// <summary>
        /// Holt den Namen.
        /// </summary>
        string NodeName { get; }

        /// <summary>
        /// Holt die Beschreibung.
        /// </summary>
        string NodeDescription { get; }

        /// <summary>
        /// Holt das das Erstellungsdatum.
        /// </summary>
        SmartDate CreatedAt { get; }
        
        /// <summary>
        /// Holt das Datum der letzten Änderung
        /// </summary>
        SmartDate LastChangedAt { get; }
        
        /// <summary>
        /// Holt die Creator Id.
        /// </summary>
        long CreatorId { get; }
    }
}
