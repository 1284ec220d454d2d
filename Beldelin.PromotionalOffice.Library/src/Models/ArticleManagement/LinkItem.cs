/*
 * Child business object for one named link (a name and a URI) saved to one of three link tables,
 * chosen by the type of the parent passed in: ArticleColorSize, Tender or Indent. The child data
 * portal picks the matching Child_Insert, Child_Update or Child_DeleteSelf overload from the
 * parent argument. The ArticleColorSize overloads use the connection handed in by the parent,
 * while the Tender and Indent ones get theirs from Database.GetConnectionManager. Each SQL text is
 * one template whose <Type> placeholder names the table and its key columns, and the owner key
 * always comes from the parent's id.
 */
namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using System;
	using System.ComponentModel.DataAnnotations;
	using System.Text;

	using Csla;
	using Csla.Data;
	using Csla.Rules;
	using Csla.Rules.CommonRules;

	using Devart.Data.SqlServer;

	using Beldelin.PromotionalOffice.Common;
	using Beldelin.PromotionalOffice.DataLayer;
	using Beldelin.PromotionalOffice.Library.Interfaces;
	using Beldelin.PromotionalOffice.Library.Models.IndentManagement;
	using Beldelin.PromotionalOffice.Library.Models.TenderManagement;

	[Serializable]
	public class LinkItem : BusinessBase<LinkItem>
	{
		private static readonly PropertyInfo<Guid> LinkIdProperty = RegisterProperty<Guid>(c => c.LinkId);
		private static readonly PropertyInfo<string> LinkNameProperty = RegisterProperty<string>(c => c.LinkName);
		private static readonly PropertyInfo<string> LinkStringProperty = RegisterProperty<string>(c => c.LinkString);
		private static readonly PropertyInfo<long> OwnerIdProperty = RegisterProperty<long>(c => c.OwnerId);

		public Guid LinkId
		{
			get
			{
				return GetProperty(LinkIdProperty);
			}
			set
			{
				SetProperty(LinkIdProperty, value);
			}
		}

		public string LinkName
		{
			get
			{
				return GetProperty(LinkNameProperty);
			}
			set
			{
				SetProperty(LinkNameProperty, value);
			}
		}

		public string LinkString
		{
			get
			{
				return GetProperty(LinkStringProperty);
			}
			set
			{
				SetProperty(LinkStringProperty, value);
			}
		}

		/// <summary>
		/// Set only when fetching; inserts and updates bind the parent's id instead and do not
		/// write it back here.
		/// </summary>
		public long OwnerId
		{
			get
			{
				return GetProperty(OwnerIdProperty);
			}
			private set
			{
				SetProperty(OwnerIdProperty, value);
			}
		}

		/// <summary>
		/// The parent owns the connection, so only the command is disposed here; the owner key is
		/// parent.LinkArticleColorSizeId.
		/// </summary>
		protected void Child_Insert(SqlConnection cn, ArticleColorSize parent)
		{
			using (SqlCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				// Replacing <Type> with "LinkArticleColorSize" gives table
				// [dbo].[LinkArticleColorSizeLinks], key column [LinkArticleColorSizeLinksId] and
				// owner column [LinkArticleColorSizeId]; for "Tender" these become TenderLinks,
				// TenderLinksId and TenderId.
				cmd.CommandText = "\r\nINSERT INTO [dbo].[<Type>Links]\r\n           ([<Type>LinksId]\r\n           ,[<Type>Id]\r\n           ,[LinkName]\r\n           ,[LinkUri])\r\n     VALUES\r\n           (@LinksId\r\n           ,@OwnerId\r\n           ,@LinkName\r\n           ,@LinkUri)".Replace("<Type>", "LinkArticleColorSize");

				AddInsertParameter(cmd, parent.LinkArticleColorSizeId);

				cmd.ExecuteNonQuery();
			}
		}

		/// <summary>
		/// Gets its own connection manager and binds parent.TenderId as the owner; otherwise the
		/// same as the ArticleColorSize overload.
		/// </summary>
		protected void Child_Insert(Tender parent)
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "\r\nINSERT INTO [dbo].[<Type>Links]\r\n           ([<Type>LinksId]\r\n           ,[<Type>Id]\r\n           ,[LinkName]\r\n           ,[LinkUri])\r\n     VALUES\r\n           (@LinksId\r\n           ,@OwnerId\r\n           ,@LinkName\r\n           ,@LinkUri)".Replace("<Type>", "Tender");

					AddInsertParameter(cmd, parent.TenderId);

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Same pattern for Indent parents, with parent.IndentId as the owner.
		/// </summary>
		protected void Child_Insert(Indent parent)
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "\r\nINSERT INTO [dbo].[<Type>Links]\r\n           ([<Type>LinksId]\r\n           ,[<Type>Id]\r\n           ,[LinkName]\r\n           ,[LinkUri])\r\n     VALUES\r\n           (@LinksId\r\n           ,@OwnerId\r\n           ,@LinkName\r\n           ,@LinkUri)".Replace("<Type>", "Indent");

					AddInsertParameter(cmd, parent.IndentId);

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Binds all four values from the item's current state; LinkString goes into the LinkUri
		/// column, sized up to 2083 characters, and the name up to 255.
		/// </summary>
		private void AddInsertParameter(SqlCommand cmd, long ownerId)
		{
			cmd.Parameters.Add("LinksId", SqlType.UniqueIdentifier).Value = LinkId;
			cmd.Parameters.Add("OwnerId", SqlType.BigInt).Value = ownerId;
			cmd.Parameters.Add("LinkName", SqlType.NVarChar, 255).Value = LinkName;
			cmd.Parameters.Add("LinkUri", SqlType.NVarChar, 2083).Value = LinkString;
		}

		protected void Child_Update(SqlConnection cn, ArticleColorSize parent)
		{
			using (SqlCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				// The row is found by link id alone, and the owner column is rewritten too, so the
				// current parent's id replaces whatever owner the row held; if no row has this id,
				// nothing changes.
				cmd.CommandText = "\r\nUPDATE [dbo].[<Type>Links]\r\nSET\r\n\t[LinkName] = @LinkName,\r\n\t[LinkUri] = @LinkUri,\r\n    [<Type>Id] = @OwnerId\r\nWHERE\r\n\t[<Type>LinksId] = @LinksId".Replace("<Type>", "LinkArticleColorSize");

				AddUpdateParameter(cmd,parent.LinkArticleColorSizeId);

				cmd.ExecuteNonQuery();
			}
		}

		protected void Child_Update(Tender parent)
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "\r\nUPDATE [dbo].[<Type>Links]\r\nSET\r\n\t[LinkName] = @LinkName,\r\n\t[LinkUri] = @LinkUri,\r\n    [<Type>Id] = @OwnerId\r\nWHERE\r\n\t[<Type>LinksId] = @LinksId".Replace("<Type>", "Tender");

					AddUpdateParameter(cmd, parent.TenderId);

					cmd.ExecuteNonQuery();
				}
			}
		}

		protected void Child_Update(Indent parent)
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "\r\nUPDATE [dbo].[<Type>Links]\r\nSET\r\n\t[LinkName] = @LinkName,\r\n\t[LinkUri] = @LinkUri,\r\n    [<Type>Id] = @OwnerId\r\nWHERE\r\n\t[<Type>LinksId] = @LinksId".Replace("<Type>", "Indent");

					AddUpdateParameter(cmd, parent.IndentId);

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Binds the same values as AddInsertParameter; the SQL text alone decides which columns
		/// are set.
		/// </summary>
		private void AddUpdateParameter(SqlCommand cmd, long ownerId)
		{
			cmd.Parameters.Add("LinksId", SqlType.UniqueIdentifier).Value = LinkId;
			cmd.Parameters.Add("OwnerId", SqlType.BigInt).Value = ownerId;
			cmd.Parameters.Add("LinkName", SqlType.NVarChar, 255).Value = LinkName;
			cmd.Parameters.Add("LinkUri", SqlType.NVarChar, 2083).Value = LinkString;
		}

		/// <summary>
		/// Deletes by link id only; the parent is used solely to pick the overload and table, and
		/// here to supply the connection.
		/// </summary>
		protected void Child_DeleteSelf(SqlConnection cn, ArticleColorSize parent)
		{
			using (SqlCommand cmd = cn.CreateCommand())
			{
				cmd.CommandType = System.Data.CommandType.Text;
				cmd.CommandText = "\r\nDELETE FROM [dbo].[<Type>Links]\r\nWHERE\r\n\t[<Type>LinksId] = @LinksId".Replace("<Type>", "LinkArticleColorSize");

				AddDeleteParameter(cmd);

				cmd.ExecuteNonQuery();
			}
		}

		protected void Child_DeleteSelf(Tender parent)
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "\r\nDELETE FROM [dbo].[<Type>Links]\r\nWHERE\r\n\t[<Type>LinksId] = @LinksId".Replace("<Type>", "Tender");

					AddDeleteParameter(cmd);

					cmd.ExecuteNonQuery();
				}
			}
		}

		protected void Child_DeleteSelf(Indent parent)
		{
			using (ConnectionManager<SqlConnection> cmgr = Database.GetConnectionManager())
			{
				using (SqlCommand cmd = cmgr.CreateCommand())
				{
					cmd.CommandType = System.Data.CommandType.Text;
					cmd.CommandText = "\r\nDELETE FROM [dbo].[<Type>Links]\r\nWHERE\r\n\t[<Type>LinksId] = @LinksId".Replace("<Type>", "Indent");

					AddDeleteParameter(cmd);

					cmd.ExecuteNonQuery();
				}
			}
		}

		/// <summary>
		/// Only the key is needed to delete the row.
		/// </summary>
		private void AddDeleteParameter(SqlCommand cmd)
		{
			cmd.Parameters.Add("LinksId", SqlType.UniqueIdentifier).Value = LinkId;
		}

		/// <summary>
		/// CreateChild runs Child_Create, so a new item already has its own Guid before it is ever
		/// inserted.
		/// </summary>
		public static LinkItem Create()
		{
			return DataPortal.CreateChild<LinkItem>();
		}

		protected override void Child_Create()
		{
			// BypassPropertyChecks lets the id be set without running property rules or checks.
			using (BypassPropertyChecks)
			{
				LinkId = Guid.NewGuid();
			}
			// The base call runs the business rules on the new object.
			base.Child_Create();
		}

		/// <summary>
		/// The reader must sit on a row whose columns are, in order, link id, owner id, name and
		/// URI.
		/// </summary>
		public static LinkItem Fetch(SafeDataReader dr)
		{
			return DataPortal.FetchChild<LinkItem>(dr);
		}

		private void Child_Fetch(SafeDataReader dr)
		{
			using (BypassPropertyChecks)
			{
				// Columns are read by position, so the query that feeds this reader must keep that
				// order.
				LinkId = dr.GetGuid(0);
				OwnerId = dr.GetInt64(1);
				LinkName = dr.GetString(2);
				LinkString = dr.GetString(3);
			}
		}

		/// <summary>
		/// MarkNew flags the item as new, so the next save of its parent sends it to Child_Insert
		/// with its existing LinkId rather than to Child_Update.
		/// </summary>
		public void MarkAsNew()
		{
			MarkNew();
		}
	}
}
