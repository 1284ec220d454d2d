/*
 * Immutable CSLA criteria object that pairs a tree node id with its owner for a data portal
 * request. The owner is checked for null in the constructor. The Guid is not checked, so
 * Guid.Empty is accepted. Both values are fixed at construction and exposed read-only.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    [Serializable]
    public class FetchFileSystemCriteria:CriteriaBase<FetchFileSystemCriteria>
    {
        private readonly Guid _treeNodeId;
        private readonly ITreeNodeOwner _treeNodeOwner;

        public FetchFileSystemCriteria(Guid treeNodeId, ITreeNodeOwner treeNodeOwner)
        {
            if(treeNodeOwner== null)
            {
                // Fails early, so a criteria object never carries a null owner.
                throw new ArgumentNullException("treeNodeOwner");
            }
            _treeNodeId = treeNodeId;
            _treeNodeOwner = treeNodeOwner;
        }

        public Guid TreeNodeId
        {
            get { return _treeNodeId; }
        }

        public ITreeNodeOwner TreeNodeOwner
        {
            get { return _treeNodeOwner; }
        }
    }
}
