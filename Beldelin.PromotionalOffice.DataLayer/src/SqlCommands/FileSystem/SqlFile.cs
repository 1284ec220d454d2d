/*
 * Holds one full file row as read by File_GetById.Execute, mapping fifteen columns by position in
 * its constructor. Identity, dates, storage location, size and type are fixed at construction.
 * Only Name, Description and Timestamp can change afterwards, so a caller can edit those values
 * and store a newer row version.
 */
using Beldelin.PromotionalOffice.Module.Filesystem;
using Devart.Data.SqlServer;
using System;
using System.Data;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class SqlFile : Module.Filesystem.ModelContracts.IFile
	{
		readonly Guid treeNodeId;
		readonly Guid parentTreeNodeId;
		string name;
		string description;
		readonly Csla.SmartDate createdAt;
		readonly Csla.SmartDate lastChangedAt;
		readonly long creatorId;
		byte[] timestamp;
		readonly string datastoreFileLocation;
		readonly long fileSize;
		readonly FileType fileType;
		readonly TreeNodeType nodeType;
		readonly bool isSystemFolder;
		readonly string extension;
		readonly bool isAttachement;

		internal SqlFile(SafeDataReader reader)
		{
			// A fixed 8-byte buffer: GetBytes copies exactly eight bytes of the timestamp column
			// at position 7 into it, the size of a SQL Server rowversion.
			timestamp = new byte[8];
			treeNodeId = reader.GetGuid(0);
			parentTreeNodeId = reader.GetGuid(1);
			name = reader.GetString(2);
			description = reader.GetString(3);
			// GetSmartDate lets a null date column arrive as an empty SmartDate instead of
			// failing.
			createdAt = reader.GetSmartDate(4);
			lastChangedAt = reader.GetSmartDate(5);
			creatorId = reader.GetInt64(6);
			reader.GetBytes(7, 0, timestamp, 0, 8);
			fileType = (FileType)reader.GetInt32(8);
			nodeType = (TreeNodeType) reader.GetInt32(9);
			datastoreFileLocation = reader.GetString(10);
			fileSize = reader.GetInt64(11);
			// Columns are read out of order here: 13 is the system-folder flag and 12 is the
			// extension. The indexes, not the line order, define the mapping.
			isSystemFolder = reader.GetBoolean(13);
			extension = reader.GetString(12);
			isAttachement = reader.GetBoolean(14);
		}

		public FileType FileType
		{
			get
			{
				return fileType;
			}
		}

		public TreeNodeType NodeType
		{
			get { return nodeType; }
		}

		public bool IsSystemFolder
		{
			get { return isSystemFolder; }
		}

		public Module.Filesystem.ModelContracts.ITreeNodeInfo Info
		{
			get
			{
				throw new NotImplementedException();
			}
		}

		public Guid TreeNodeId
		{
			get 
			{ 
				return treeNodeId;
			}
		}

		public Guid ParentTreeNodeId
		{
			get 
			{ 
				return parentTreeNodeId; 
			}
		}

		public string Name
		{
			get 
			{ 
				return name;
			}
			set
			{
				name = value;
			}
		}

		public string Description
		{
			get 
			{ 
				return description;
			}
			set
			{
				description = value;
			}
		}

		public DateTime CreatedAt
		{
			get 
			{ 
				// Stored as a SmartDate but exposed as a DateTime through an explicit conversion
				// on each read.
				return (DateTime)createdAt;
			}
		}

		public DateTime LastChangedAt
		{
			get 
			{ 
				return (DateTime)lastChangedAt;
			}
		}

		public long CreatorId
		{
			get 
			{ 
				return creatorId; 
			}
		}

		public byte[] Timestamp
		{
			get 
			{ 
				return timestamp;
			}
			set
			{
				timestamp = value;
			}

		}

		public bool IsAttachement
		{
			get { return isAttachement; }
		}

		public string DatastoreFileLocation
		{
			get { return datastoreFileLocation; }
		}

		public string FileExtension
		{
			get { return extension; }
		}

		public long FileSize
		{
			get { return fileSize; }
		}
	}
}
