/*
 * Loads one level of an export selection tree from the database: the active base suppliers, the
 * product groups of one supplier's articles, or the articles of one supplier within one product
 * group. Which identifier fields are set picks the query. An empty supplier identifier gives
 * suppliers, a supplier with an empty product group gives product groups, and both set gives
 * articles. Each static entry point sets those fields on a fresh command, runs DataPortal_Execute
 * through the data portal on the client or directly elsewhere, and returns the collected list.
 * Every query selects an identifier and a display text, which become the Id and Name of one
 * ExportSelectionItem.
 */
using System;
using System.Collections.Generic;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models
{
	[Serializable]
	public class GetExportSelectionCommand : CommandBase<GetExportSelectionCommand>
	{
		#region DataPortal External Access
		/// <summary>
		/// Filled by DataPortal_Execute and handed back by the static methods; it is a field of the
		/// serializable command, so it comes back inside the instance the data portal returns.
		/// </summary>
		private List<ExportSelectionItem> _result;
		/// <summary>
		/// Guid.Empty here means no supplier was chosen, which selects the supplier query
		/// regardless of the product group identifier.
		/// </summary>
		private Guid _supplierIdentifier;
		private Guid _productGroupIdentifier;

		protected override void DataPortal_Execute()
		{
			// A new list per execution, so an empty result set yields an empty list rather than
			// null.
			_result = new List<ExportSelectionItem>();

			if (_supplierIdentifier == Guid.Empty)
			{
				// Supplier branch: takes no parameters and lists every supplier flagged both
				// IsBase and IsActive.
				using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
				using (SqlCommand cmd = cm.CreateCommand())
				{
					cmd.CommandText = @"SELECT [Supplier].[SupplierIdentifier], [Supplier].[Name] FROM [Supplier] WHERE [Supplier].[IsBase] = 1 AND [Supplier].[IsActive] = 1";
					cmd.CommandType = System.Data.CommandType.Text;

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							_result.Add(ExportSelectionItem.Create(dr, ExportSelectionType.Supplier));
						}
					}
				}
			}
			else if (_productGroupIdentifier == Guid.Empty)
			{
				// Reached only when a supplier is set and the product group identifier is
				// Guid.Empty.
				using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
				using (SqlCommand cmd = cm.CreateCommand())
				{
					// The joins walk from the supplier through its linked articles to their
					// article groups, so one group appears once per linked article; DISTINCT
					// collapses those repeats. The Show column is read as the item's Name.
					cmd.CommandText = @"
SELECT DISTINCT
	[ArticleGroup].[ProductGroupIdentifier], [ArticleGroup].[Show]
FROM 
	[Supplier]
	INNER JOIN [LinkSupplier] ON [Supplier].[SupplierId] = [LinkSupplier].[SourceId]
	INNER JOIN [Article] ON [LinkSupplier].[TargetId] = [Article].[ArticleId] AND [LinkSupplier].[PrimaryReferenceTypeId] = 8
	INNER JOIN [LinkArticleGroup] ON [LinkArticleGroup].[TargetId] = [Article].[ArticleId] AND [LinkArticleGroup].[PrimaryReferenceTypeId] = 8
	INNER JOIN [ArticleGroup] ON [LinkArticleGroup].[SourceId] = [ArticleGroup].[ArticleGroupId]
WHERE
	[Supplier].[SupplierIdentifier] = @SupplierIdentifier";
					cmd.CommandType = System.Data.CommandType.Text;

					var supplierIdentifierParam = cmd.Parameters.Add("SupplierIdentifier", SqlType.UniqueIdentifier);
					supplierIdentifierParam.Value = _supplierIdentifier;

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							_result.Add(ExportSelectionItem.Create(dr, ExportSelectionType.ProductGroup));
						}
					}
				}
			}
			else
			{
				// Both identifiers set: same joins, additionally filtered to the chosen product
				// group.
				using (ConnectionManager<SqlConnection> cm = Database.GetConnectionManager())
				using (SqlCommand cmd = cm.CreateCommand())
				{
					// Returns ProductIdentifier as Id and MyArticleNumber as Name, with DISTINCT
					// removing rows repeated by multiple group links.
					cmd.CommandText = @"
SELECT DISTINCT
	[Article].[ProductIdentifier], [Article].[MyArticleNumber]
FROM 
	[Supplier]
	INNER JOIN [LinkSupplier] ON [Supplier].[SupplierId] = [LinkSupplier].[SourceId]
	INNER JOIN [Article] ON [LinkSupplier].[TargetId] = [Article].[ArticleId] AND [LinkSupplier].[PrimaryReferenceTypeId] = 8
	INNER JOIN [LinkArticleGroup] ON [LinkArticleGroup].[TargetId] = [Article].[ArticleId] AND [LinkArticleGroup].[PrimaryReferenceTypeId] = 8
	INNER JOIN [ArticleGroup] ON [LinkArticleGroup].[SourceId] = [ArticleGroup].[ArticleGroupId]
WHERE
	[Supplier].[SupplierIdentifier] = @SupplierIdentifier AND
	[ArticleGroup].[ProductGroupIdentifier] = @ProductGroupIdentifier";
					cmd.CommandType = System.Data.CommandType.Text;

					var supplierIdentifierParam = cmd.Parameters.Add("SupplierIdentifier", SqlType.UniqueIdentifier);
					supplierIdentifierParam.Value = _supplierIdentifier;
					var productGroupIdentifierParam = cmd.Parameters.Add("ProductGroupIdentifier", SqlType.UniqueIdentifier);
					productGroupIdentifierParam.Value = _productGroupIdentifier;

					using (SafeDataReader dr = new SafeDataReader(cmd.ExecuteReader()))
					{
						while (dr.Read())
						{
							_result.Add(ExportSelectionItem.Create(dr, ExportSelectionType.Product));
						}
					}
				}
			}
		}

		public static IEnumerable<ExportSelectionItem> GetSupplierList()
		{
			GetExportSelectionCommand cmd = new GetExportSelectionCommand();
			// On the client, DataPortal.Execute runs the command through the data portal and
			// returns a new instance, so cmd must be reassigned to read its result; otherwise the
			// method runs in-process on this instance.
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				cmd = DataPortal.Execute(cmd);
			}
			else
			{
				cmd.DataPortal_Execute();
			}

			return cmd._result;
		}

		/// <summary>
		/// Passing Guid.Empty returns the supplier list instead of product groups.
		/// </summary>
		public static IEnumerable<ExportSelectionItem> GetArticleGroupListForSupplier(Guid supplierIdentifier)
		{
			GetExportSelectionCommand cmd = new GetExportSelectionCommand();
			cmd._supplierIdentifier = supplierIdentifier;
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				cmd = DataPortal.Execute(cmd);
			}
			else
			{
				cmd.DataPortal_Execute();
			}

			return cmd._result;
		}

		/// <summary>
		/// The level returned depends on the arguments: an empty supplier gives suppliers, and a
		/// set supplier with an empty product group gives that supplier's product groups.
		/// </summary>
		public static IEnumerable<ExportSelectionItem> GetArticlesForSupplierAndProductGroup(Guid supplierIdentifier, Guid productGroupIdentifier)
		{
			GetExportSelectionCommand cmd = new GetExportSelectionCommand();
			cmd._supplierIdentifier = supplierIdentifier;
			cmd._productGroupIdentifier = productGroupIdentifier;
			if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
			{
				cmd = DataPortal.Execute(cmd);
			}
			else
			{
				cmd.DataPortal_Execute();
			}

			return cmd._result;
		}
		#endregion
	}

	[Serializable]
	public class ExportSelectionItem
	{
		public Guid Id { get; private set; }

		public String Name { get; private set; }

		public ExportSelectionType Type { get; private set; }

		/// <summary>
		/// Neither Create method sets this, so it starts false and is only changed by callers.
		/// </summary>
		public bool ChildsLoaded { get; set; }

		public static ExportSelectionItem Create(Guid id, string name, ExportSelectionType type)
		{
			return new ExportSelectionItem {
				Id = id,
				Name = name,
				Type = type
			};
		}

		/// <summary>
		/// Reads column 0 as a Guid and column 1 as a string, so every query feeding this must
		/// select in that order.
		/// </summary>
		public static ExportSelectionItem Create(SafeDataReader dr, ExportSelectionType type)
		{
			return new ExportSelectionItem {
				Id = dr.GetGuid(0),
				Name = dr.GetString(1),
				Type = type
			};
		}
	}
}
