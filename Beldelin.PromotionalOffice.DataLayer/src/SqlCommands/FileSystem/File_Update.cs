/*
 * Exposes the File_Update stored procedure as properties that read and write its parameter values
 * directly, with no Execute method of its own. A caller sets FileId, ParentDirectoryId, Name,
 * Description, Timestamp and FileType, and runs the command through the inherited SqlCommand
 * execution. It then reads NewLastChangedAt and NewTimestamp from the outputs. Timestamp carries
 * the row version the caller last read, and NewTimestamp returns the version to keep for the next
 * update.
 */
using Csla;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Module.Filesystem;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class File_Update : SqlCommand
	{
		public File_Update(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "File_Update";
			CommandType = CommandType.StoredProcedure;
			fileId = Parameters.Add("FileId", SqlType.UniqueIdentifier);
			parentDirectoryId = Parameters.Add("ParentDirectoryId", SqlType.UniqueIdentifier);
			name = Parameters.Add("Name", SqlType.NVarChar, 255);
			description = Parameters.Add("Description", SqlType.NVarChar, 1024);
			timestamp = Parameters.Add("Timestamp", SqlType.Timestamp);
			newLastChangedAt = Parameters.Add("NewLastChangedAt", SqlType.DateTime);
			newLastChangedAt.Direction = ParameterDirection.Output;
			newTimestamp = Parameters.Add("NewTimestamp", SqlType.Timestamp);
			newTimestamp.Direction = ParameterDirection.Output;
			fileType = Parameters.Add("FileTypeId", SqlType.Int);
		}

		#region Properties
		public Guid FileId
		{
			get { return (Guid)fileId.Value; }
			set { fileId.Value = value; }
		}

		public Guid ParentDirectoryId
		{
			get { return (Guid)parentDirectoryId.Value; }
			set { parentDirectoryId.Value = value; }
		}

		public string Name
		{
			get { return (string)name.Value; }
			set { name.Value = value; }
		}

		public string Description
		{
			get { return (string)description.Value; }
			set { description.Value = value; }
		}

		public SmartDate NewLastChangedAt
		{
			// Meaningful only after execution has filled the output parameter; the DateTime
			// unboxing fails while it is unset.
			get { return new SmartDate((DateTime)newLastChangedAt.Value); }
		}

		public byte[] NewTimestamp
		{
			get { return (byte[])newTimestamp.Value; }
		}

		public byte[] Timestamp
		{
			get { return (byte[])timestamp.Value; }
			set { timestamp.Value = value; }
		}

		public FileType FileType
		{
			get { return (FileType)fileType.Value; }
			// Stored as int, which lets the getter unbox it straight to FileType, because a boxed
			// enum value unboxes from its underlying type.
			set { fileType.Value = (int)value; }
		}
		#endregion

		readonly SqlParameter fileId;
		readonly SqlParameter parentDirectoryId;
		readonly SqlParameter name;
		readonly SqlParameter description;
		readonly SqlParameter timestamp;
		readonly SqlParameter newLastChangedAt;
		readonly SqlParameter newTimestamp;
		readonly SqlParameter fileType;
	}
}
