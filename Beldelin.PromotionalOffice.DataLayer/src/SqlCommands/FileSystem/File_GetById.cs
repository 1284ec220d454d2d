/*
 * Fetches one file node by id through the File_GetById stored procedure, with one shared parameter
 * serving two lookups that differ in result type and in how a miss is handled. GetInfo maps the
 * first row to an SqlFileInfo and throws DataNotFoundException when no row comes back. Execute
 * maps the row to a full SqlFile and returns null when there is no row, or for Guid.Empty, which
 * skips the database entirely.
 */
using System;
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class File_GetById : SqlCommand
	{
		public File_GetById(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "File_GetById";
			CommandType = CommandType.StoredProcedure;

			fileIdParameter = Parameters.Add("FileId", SqlType.UniqueIdentifier);
		}

		public Module.Filesystem.ModelContracts.IFileInfo GetInfo(Guid value)
		{
			fileIdParameter.Value = value;
			using (SafeDataReader reader = this.ExecuteSafeReader())
			{
				if (!reader.Read())
				{
					throw new DataNotFoundException(string.Format("File with Id {0} not found.", fileIdParameter.Value));
				}
				return new SqlFileInfo(reader);
			}
		}

		public Module.Filesystem.ModelContracts.IFile Execute(Guid treeNodeId)
		{
			if (treeNodeId == Guid.Empty)
			{
				return null;
			}
			fileIdParameter.Value = treeNodeId;
			Module.Filesystem.ModelContracts.IFile file = null;
			using (SafeDataReader reader = this.ExecuteSafeReader())
			{
				if (reader.Read())
				{
					file = new SqlFile(reader);
				}
			}
			return file;
		}

		private readonly SqlParameter fileIdParameter;
	}
}
