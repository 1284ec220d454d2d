/*
 * Read-only base for a file-store folder linked to a business entity. Subclasses pass their
 * reference type to the constructor. Child_Fetch then asks the file store module for the directory
 * with the criteria's tree node id and copies its data into private fields, which the properties
 * expose. The owning entity is not loaded from the store but taken from the criteria.
 */
using System;
using System.IO;
using Csla.Data;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Pluginbase;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;
using Beldelin.PromotionalOffice.Module.Filesystem.ServiceContracts;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
	[Serializable]
	public abstract class ReferenceFileSystem<T> : ReadOnlyBase<ReferenceFileSystem<T>>, IBusinessEntityFolderInfo
		where T : struct, IConvertible
	{
		private Guid _treeNodeId;
		private string _name;
		private string _description;
		private long _creatorId;
		private DateTime _createdAt;
		private TreeNodeType _nodeType;
		private bool _isSystemFolder;
		private Guid _parentTreeNodeId;
		private PrimaryReferenceType _referenceType;
		private ITreeNodeOwner _treeNodeOwner;

		/// <summary>
		/// No Public Constructor
		/// </summary>
		protected ReferenceFileSystem(PrimaryReferenceType referenceType)
		{
			// The value set here stands only until Child_Fetch, which overwrites it with the
			// store's BusinessEntityType.
			_referenceType = referenceType;
		}

		protected void Child_Fetch(FetchFileSystemCriteria criteria)
		{
			// The exceptions thrown here reach callers through the data portal. ArticleFileSystem
			// catches them as DataPortalException and returns null.
			if (criteria == null)
				throw new ArgumentNullException("criteria");

			var svc = POServiceProvider.GetService<IFileStoreModule>();
			if (svc == null)
				throw new InvalidOperationException("File Store module not available.");

			var data = svc.GetDirectory(criteria.TreeNodeId);


			_treeNodeId = data.TreeNodeId;
			_parentTreeNodeId = data.ParentTreeNodeId;
			_name = data.Name;
			_description = data.Description;
			_creatorId = data.CreatorId;
			_createdAt = data.CreatedAt;
			_nodeType = data.NodeType;
			_isSystemFolder = data.IsSystemFolder;
			_referenceType = data.BusinessEntityType;
			// The owner is the object passed in the criteria, so TreeNodeOwner returns that same
			// instance that the caller supplied.
			_treeNodeOwner = criteria.TreeNodeOwner;
		}

		public ITreeNodeOwner TreeNodeOwner
		{
			get { return _treeNodeOwner; }
		}
		

		protected virtual void Fetch()
		{
		}

		#region Public
		public Guid TreeNodeId
		{
			get { return _treeNodeId; }
		}
		public string Name
		{
			get { return _name; }
		}
		public string Description
		{
			get { return _description; }
		}
		public DateTime CreatedAt
		{
			get { return _createdAt; }
		}
		public long CreatorId
		{
			get { return _creatorId; }
		}
		public bool IsSystemFolder
		{
			get { return _isSystemFolder; }
		}
		public TreeNodeType NodeType
		{
			get { return _nodeType; }
		}

		public bool IsAttachement { get; private set; }
		public Guid ParentTreeNodeId
		{
			get { return _parentTreeNodeId; }
		}
		public PrimaryReferenceType BusinessEntityType
		{
			get { return _referenceType; }
		}
		/// <summary>
		/// Every folder of this type reports that it accepts uploads, whatever its node type or
		/// system-folder flag.
		/// </summary>
		public bool CanUploadFiles { get { return true; } }
		#endregion
	}
}
