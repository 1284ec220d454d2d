/*
 * Reads a tree node together with its ancestors or its descendants, choosing the stored procedure
 * from LevelDirection.
 */
using System.Data;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Modules.FileSystem.Common;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
	public class GetTreeNodeParentsCommand : SqlCommand
	{
		private LevelDirection _levelDirection;
		public LevelDirection LevelDirection
		{
			get
			{
				return _levelDirection;
			}
			// CommandText is set only here, so LevelDirection must be assigned before execution. A
			// value other than Downward or Upward leaves the previous procedure name in place.
			set
			{
				_levelDirection = value;
				switch (LevelDirection)
				{
					case LevelDirection.Downward:
						CommandText = "TreeNode_GetTreeNodeWithChilds";
						break;
					case LevelDirection.Upward:
						CommandText = "TreeNode_GetTreeNodeWithParents";
						break;
				}
			}
		}

		public GetTreeNodeParentsCommand(SqlConnection connection)
		{
			Connection = connection;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this._treeNodeIdParameter = new Devart.Data.SqlServer.SqlParameter();
			this._levelParameter = new Devart.Data.SqlServer.SqlParameter();
			// _treeNodeIdParameter
			this._treeNodeIdParameter.ParameterName = "@TreeNodeId";
			this._treeNodeIdParameter.SqlType = Devart.Data.SqlServer.SqlType.UniqueIdentifier;
			// _levelParameter
			this._levelParameter.ParameterName = "@Level";
			this._levelParameter.SqlType = Devart.Data.SqlServer.SqlType.Int;
			// GetTreeNodeParentsCommand
			this.Parameters.AddRange(new Devart.Data.SqlServer.SqlParameter[2] {
																  this._treeNodeIdParameter,
																  this._levelParameter
																});
			this.CommandType = System.Data.CommandType.StoredProcedure;
		}

		private Devart.Data.SqlServer.SqlParameter _treeNodeIdParameter;
		private Devart.Data.SqlServer.SqlParameter _levelParameter;
	}
}
