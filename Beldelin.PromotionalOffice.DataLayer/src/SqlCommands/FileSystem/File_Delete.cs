/*
 * Deletes a file node through the File_Delete stored procedure and turns each outcome into a
 * domain exception. An empty id is rejected before any database call, zero affected rows means the
 * file did not exist, and SQL errors are split into link-in-use and generic failures.
 */
using System;
using System.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class File_Delete : SqlCommand
	{
		readonly SqlParameter fileId;

		public File_Delete(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "File_Delete";
			CommandType = CommandType.StoredProcedure;

			fileId = Parameters.Add("FileId", SqlType.UniqueIdentifier);
		}

		public int Execute(Guid value)
		{
			if (value == Guid.Empty)
			{
				throw new ArgumentException(string.Format("{0} is not a valid value", value), "value");
			}

			fileId.Value = value;
			try
			{
				int affectedRows = ExecuteNonQuery();
				if (affectedRows == 0)
				{
					throw new InvalidOperationException("File does not exist");
				}
				return affectedRows;
			}
			catch (SqlException sqlException)
			{
				// An error whose message mentions dbo.TreeNode_LinkedTreeNodes is reported as the
				// node still being referenced by a link; the match depends on that exact text.
				if (sqlException.Message.Contains("dbo.TreeNode_LinkedTreeNodes"))
				{
					throw new FileLinkInUseException(string.Format("FileLink {0} is already in use",value),sqlException);
				}
				throw new UnknownSqlFailure("Cannot delete file.", sqlException);
			}
		}
	}
}
