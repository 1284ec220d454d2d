/*
 * Wraps the FileLink_Insert stored procedure, which records a link node that points at an existing
 * file under a parent directory. The constructor builds the eight parameters once and keeps them
 * in fields. Execute fills the six inputs, runs the procedure without a result set, then reads the
 * server-assigned creation time and row timestamp back from the two output parameters. The
 * parameter objects are reused, so one instance can run repeatedly, with each call overwriting the
 * previous inputs.
 */
using Devart.Data.SqlServer;
using System;
using System.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class FileLink_Insert : SqlCommand
	{
		private readonly SqlParameter treeNodeIdParameter;
		private readonly SqlParameter fileNameParameter;
		private readonly SqlParameter descriptionParameter;
		private readonly SqlParameter parentDirectoryIdParameter;
		private readonly SqlParameter targetFileIdParameter;
		private readonly SqlParameter creatorIdParameter;
		/// <summary>
		/// Output only; it receives the row version the server assigns to the new link row, the
		/// same kind of value File_Update takes as its Timestamp input.
		/// </summary>
		private readonly SqlParameter newtimestampParameter;
		private readonly SqlParameter newCreatedAtParameter;

		public FileLink_Insert(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "FileLink_Insert";
			CommandType = CommandType.StoredProcedure;

			treeNodeIdParameter = new SqlParameter("TreeNodeId", SqlType.UniqueIdentifier);
			fileNameParameter = new SqlParameter("FileName", SqlType.NVarChar, 255);
			descriptionParameter = new SqlParameter("Description", SqlType.NVarChar, 1024);
			parentDirectoryIdParameter = new SqlParameter("ParentDirectoryId", SqlType.UniqueIdentifier);
			targetFileIdParameter = new SqlParameter("TargetFileId", SqlType.UniqueIdentifier);
			creatorIdParameter = new SqlParameter("CreatorId", SqlType.BigInt);
			newtimestampParameter = new SqlParameter("NewTimestamp", SqlType.Timestamp);
			newCreatedAtParameter = new SqlParameter("NewCreatedAt", SqlType.DateTime);

			Parameters.AddRange(new[]
									{
										treeNodeIdParameter,
										fileNameParameter,
										descriptionParameter,
										parentDirectoryIdParameter,
										targetFileIdParameter,
										creatorIdParameter,
										newtimestampParameter,
										newCreatedAtParameter
									});
			// Directions are changed after AddRange, but these are the same instances held in the
			// collection, so the change applies to the registered parameters.
			newtimestampParameter.Direction = ParameterDirection.Output;
			newCreatedAtParameter.Direction = ParameterDirection.Output;
		}

		public void Execute(Guid treeNodeId, string fileName, string description, Guid parentDirectoryId, Guid targetFileId, long creatorId, out DateTime newCreatedAt, out byte[] newTimestamp)
		{
			treeNodeIdParameter.Value = treeNodeId;
			fileNameParameter.Value = fileName;
			descriptionParameter.Value = description;
			parentDirectoryIdParameter.Value = parentDirectoryId;
			targetFileIdParameter.Value = targetFileId;
			creatorIdParameter.Value = creatorId;

			ExecuteNonQuery();

			// The outputs hold values only once ExecuteNonQuery has returned; unboxing to DateTime
			// fails if the procedure leaves NewCreatedAt unset.
			newCreatedAt = (DateTime)newCreatedAtParameter.Value;
			newTimestamp = (byte[])newtimestampParameter.Value;
		}
	}
}
