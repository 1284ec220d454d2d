/*
 * Binds a reference file system of type Indent, loaded as a data-portal child for a tree node and
 * its owning Indent, with the Indent property returning that owner.
 */
using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
using Csla;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable()]
    public class IndentFileSystem : ReferenceFileSystem<PrimaryReferenceType>
    {
        private IndentFileSystem()
            : base(PrimaryReferenceType.Indent)
        { }

        public Indent Indent
        {
            get
            {
                // Direct cast, so an owner that is not an Indent throws InvalidCastException.
                return (Indent)TreeNodeOwner;
            }
        }

        internal static IndentFileSystem FetchIndentFileSystem(System.Guid treeNodeId, Indent indent)
        {
            return DataPortal.FetchChild<IndentFileSystem>(new FetchFileSystemCriteria(treeNodeId, indent));    
        }
    }
}
