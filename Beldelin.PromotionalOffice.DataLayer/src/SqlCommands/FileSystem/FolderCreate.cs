/*
 * Creates a folder with the Folder_CreateNew stored procedure from values set on plain properties.
 * The ExecuteNonQuery override turns FolderId, ParentFolderId and Name into input parameters at
 * call time and adds an output for the creation time. After the base call returns, it copies that
 * output into NewCreatedAt.
 */
using System;
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class FolderCreate : SqlCommand
	{
		#region Properties
		public Guid FolderId { get; set; }
		
		public Guid ParentFolderId { get; set; }

		public string Name{ get; set; }

		public DateTime NewCreatedAt{ get; set; }
		#endregion
		

		public FolderCreate(SqlConnection connection)
		{
			Connection = connection;
			CommandText = "Folder_CreateNew";
			CommandType = CommandType.StoredProcedure;
		}

		public override int ExecuteNonQuery()
		{
			Parameters.AddWithValue("FolderId", FolderId);
			Parameters.AddWithValue("ParentFolderId", ParentFolderId);
			Parameters.AddWithValue("Name", Name);
			var createdAt = Parameters.Add("NewCreatedAt", SqlType.DateTime);
			createdAt.Direction = ParameterDirection.Output;
			var result = base.ExecuteNonQuery();
			// Convert.ToDateTime turns a null output into DateTime.MinValue rather than failing.
			NewCreatedAt = Convert.ToDateTime(createdAt.Value);
			return result;
		}
	}
}
