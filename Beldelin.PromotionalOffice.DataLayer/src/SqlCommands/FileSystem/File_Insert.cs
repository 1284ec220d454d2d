/*
 * Wraps the File_Insert stored procedure, which creates a stored file node. The constructor
 * registers nine input parameters and two outputs once. Execute assigns every input, runs the
 * procedure and returns the server-set row timestamp and creation time through its out arguments.
 * The caller supplies the node id itself, along with the data store location of the file contents,
 * its size, type and extension.
 */
using Devart.Data.SqlServer;
using System;
using System.Data;
using System.Runtime.CompilerServices;
using Beldelin.PromotionalOffice.Module.Filesystem;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class File_Insert : SqlCommand
	{
		public File_Insert(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "File_Insert";
			CommandType = CommandType.StoredProcedure;

			fileId = Parameters.Add("FileId", SqlType.UniqueIdentifier);
			fileName = Parameters.Add("FileName", SqlType.NVarChar, 255);
			// The field is named for the data store location, but the value is sent to the
			// procedure as FileLocation.
			datastoreFileLocation = Parameters.Add("FileLocation", SqlType.NVarChar, 255);
			fileSize = Parameters.Add("FileSize", SqlType.BigInt);
			description = Parameters.Add("Description", SqlType.NVarChar, 1024);
			parentDirectoryId = Parameters.Add("ParentDirectoryId", SqlType.UniqueIdentifier);
			fileExtension = Parameters.Add("FileExtension", SqlType.NVarChar, 50);
			creatorId = Parameters.Add("CreatorId", SqlType.BigInt);

			newTimestamp = Parameters.Add("NewTimestamp", SqlType.Timestamp);
			newTimestamp.Direction = ParameterDirection.Output;
			newCreatedAt = Parameters.Add("NewCreatedAt", SqlType.DateTime);
			newCreatedAt.Direction = ParameterDirection.Output;
			fileTypeId = Parameters.Add("FileTypeId", SqlType.Int);
		}

		public void Execute(Guid treeNodeId, string name, string description, string fileLocation, Guid parentTreeNodeId, long fileSize, long creatorId, FileType fileType,string fileExtension, out byte[] newTimestamp, out DateTime newCreatedAt)
		{
			this.fileId.Value = treeNodeId;
			this.fileName.Value = name;
			this.fileSize.Value = fileSize;
			this.datastoreFileLocation.Value = fileLocation;
			this.parentDirectoryId.Value = parentTreeNodeId;
			this.description.Value = description;
			this.creatorId.Value = creatorId;
			this.fileTypeId.Value = fileType;
			this.fileExtension.Value = fileExtension;
			// The two output parameters hold values only after this call. The byte[] cast accepts
			// null, but unboxing to DateTime fails if the procedure leaves NewCreatedAt unset.
			ExecuteNonQuery();
			newTimestamp = (byte[])this.newTimestamp.Value;
			newCreatedAt = (DateTime)this.newCreatedAt.Value;
		}

		private readonly SqlParameter fileId;
		private readonly SqlParameter fileName;
		private readonly SqlParameter datastoreFileLocation;
		private readonly SqlParameter parentDirectoryId;
		private readonly SqlParameter fileSize;
		private readonly SqlParameter newTimestamp;
		private readonly SqlParameter newCreatedAt;
		private readonly SqlParameter description;
		private readonly SqlParameter creatorId;
		private readonly SqlParameter fileTypeId;
		private readonly SqlParameter fileExtension;
	}
}
