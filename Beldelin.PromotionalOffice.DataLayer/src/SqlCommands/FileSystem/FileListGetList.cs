/*
 * Loads the contents of one directory through the FileList_GetList stored procedure, which returns
 * two result sets: ordinary file nodes first, then link nodes. Execute sets the directory id,
 * opens a CSLA SafeDataReader and hands it to the private result class. That class's constructor
 * drains the first set into SqlFileInfo objects, advances with NextResult and drains the second
 * set into SqlLinkedFileInfo objects. Every row is copied into lists before the reader is
 * disposed, so the returned result does not depend on the database read. Both row mappers read
 * columns purely by position.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Filesystem;
using Beldelin.PromotionalOffice.Module.Filesystem.ModelContracts;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class FileListGetList : SqlCommand
	{
		private readonly SqlParameter directoryIdParameter;

		/// <summary>
		/// A materialised snapshot of both result sets, exposed only through the enumerable
		/// properties of IFileListGetListResult.
		/// </summary>
		private class FileListGetListResult : IFileListGetListResult
		{
			private readonly List<IFileInfo> fileInfoCollection = new List<IFileInfo>();
			private readonly List<ILinkedFileInfo> linkedFileInfoCollection = new List<ILinkedFileInfo>();

			/// <summary>
			/// Every row of the first set must be read before NextResult is called, because the two
			/// loops follow the procedure's result set order. An empty directory leaves one or both
			/// lists empty.
			/// </summary>
			public FileListGetListResult(SafeDataReader safeDataReader)
			{
				while (safeDataReader.Read())
				{
					fileInfoCollection.Add(new SqlFileInfo(safeDataReader));
				}
				safeDataReader.NextResult();
				while (safeDataReader.Read())
				{
					linkedFileInfoCollection.Add(new SqlLinkedFileInfo(safeDataReader));
				}
			}

			public IEnumerable<IFileInfo> FileInfos
			{
				get { return fileInfoCollection; }
			}

			public IEnumerable<ILinkedFileInfo> LinkedFileInfos
			{
				get { return linkedFileInfoCollection; }
			}

			/// <summary>
			/// Maps a row of the second result set. Columns 0 to 10 match SqlFileInfo's layout,
			/// then the link target is at 11 and the attachment flag at 12, one position later than
			/// in file rows.
			/// </summary>
			private class SqlLinkedFileInfo : ILinkedFileInfo
			{

				public SqlLinkedFileInfo(SafeDataReader safeDataReader)
				{
					treeNodeId =safeDataReader.GetGuid(0);
					parentTreeNodeId = safeDataReader.GetGuid(1);
					name = safeDataReader.GetString(2);
					description = safeDataReader.GetString(3);
					createdAt= safeDataReader.GetDateTime(4);
					creatorId = safeDataReader.GetInt64(5);
					// Integer columns are cast straight to the enums without range checks, so an
					// unknown code becomes an undefined enum value rather than an error.
					fileType = (FileType) safeDataReader.GetInt32(6);
					isSystemFolder = safeDataReader.GetBoolean(7);
					nodeType = (TreeNodeType) safeDataReader.GetInt32(8);
					fileSize = safeDataReader.GetInt64(9);
					extension = safeDataReader.GetString(10);
					TargetNodeId = safeDataReader.GetGuid(11);
					isAttachement = safeDataReader.GetBoolean(12);
				}

				public Guid TreeNodeId
				{
					get { return treeNodeId; }
				}

				public string Name
				{
					get { return name; }
				}

				public string Description
				{
					get { return description; }
				}

				public DateTime CreatedAt
				{
					get { return createdAt; }
				}

				public long CreatorId
				{
					get { return creatorId; }
				}

				public bool IsSystemFolder
				{
					get { return isSystemFolder; }
				}

				public TreeNodeType NodeType
				{
					get { return nodeType; }
				}

				public bool IsAttachement
				{
					get { return isAttachement; }
				}

				public Guid ParentTreeNodeId
				{
					get { return parentTreeNodeId; }
				}

				public FileType FileType
				{
					get { return fileType; }
				}

				public long FileSize
				{
					get { return fileSize; }
				}

				public ILinkNode CreateLink(IDirectoryInfo directoryInfo)
				{
					throw new NotImplementedException();
				}

				public string Extension
				{
					get { return extension; }
				}

				public Guid TargetNodeId { get; private set; }

				private Guid treeNodeId;
				private string name;
				private string description;
				private DateTime createdAt;
				private long creatorId;
				private bool isSystemFolder;
				private TreeNodeType nodeType;
				private Guid parentTreeNodeId;
				private FileType fileType;
				private long fileSize;
				private string extension;
				private bool isAttachement;
			}
		}

		public FileListGetList(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "FileList_GetList";
			CommandType = CommandType.StoredProcedure;

			directoryIdParameter = new SqlParameter("DirectoryId", SqlType.UniqueIdentifier);

			Parameters.AddRange(new[]
									{
										directoryIdParameter
									});
		}

		public IFileListGetListResult Execute(Guid directoryId)
		{
			directoryIdParameter.Value = directoryId;

			// The reader is disposed as soon as the result constructor returns; that constructor
			// has already copied every row, so the returned object never touches the reader.
			using (SafeDataReader safeReader = this.ExecuteSafeReader())
			{
				return new FileListGetListResult(safeReader);
			}
		}

		/// <summary>
		/// Maps one row by position: 0 id, 1 parent id, 2 name, 3 description, 4 created at, 5
		/// creator, 6 file type, 7 system-folder flag, 8 node type, 9 size, 10 extension, 11
		/// attachment flag. File_GetById.GetInfo also builds one from a single row.
		/// </summary>
		internal class SqlFileInfo : IFileInfo
		{
			public SqlFileInfo(SafeDataReader safeDataReader)
			{
				TreeNodeId = safeDataReader.GetGuid(0);
				ParentTreeNodeId = safeDataReader.GetGuid(1);
				Name = safeDataReader.GetString(2);
				Description = safeDataReader.GetString(3);
				CreatedAt = safeDataReader.GetDateTime(4);
				CreatorId = safeDataReader.GetInt64(5);
				FileType = (FileType) safeDataReader.GetInt32(6);
				IsSystemFolder = safeDataReader.GetBoolean(7);
				NodeType = (TreeNodeType) safeDataReader.GetInt32(8);
				fileSize = safeDataReader.GetInt64(9);
				Extension = safeDataReader.GetString(10);
				IsAttachement = safeDataReader.GetBoolean(11);
			}

			#region IFileInfo Members

			public System.Guid TreeNodeId { get; private set; }

			public string Name { get; private set; }

			public string Description { get; private set; }

			public System.DateTime CreatedAt { get; private set; }

			public long CreatorId { get; private set; }

			public System.Guid ParentTreeNodeId { get; private set; }

			public FileType FileType { get; private set; }

			public bool IsSystemFolder { get; private set; }
			public TreeNodeType NodeType { get; private set; }
			public bool IsAttachement { get; private set; }

			public string Extension { get; private set; }

			public long FileSize
			{
				get { return fileSize; }
			}

			public ILinkNode CreateLink(IDirectoryInfo directoryInfo)
			{
				throw new NotImplementedException();
			}

			#endregion

			private long fileSize;
		}
	}
}
