/*
 * Loads the article export targets of one company into a read-only name/value list, where each
 * pair maps an ExportTargets value to its target name. LoadList passes the company id as criteria,
 * and DataPortal_Fetch uses it to open that company's repository context.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Module.Export;

namespace Beldelin.PromotionalOffice.Library.Models
{
	/// <summary>
	/// ReadOnlyList of ExportTargets for Cache usage
	/// </summary>
	[Serializable]
	public class ArticleExportTargetList : NameValueListBase<ExportTargets, string>
	{

		#region Factory Methods

		private ArticleExportTargetList()
		{
			/* require use of factory methods */
		}

		private void DataPortal_Fetch(SingleCriteria<ArticleExportTargetList, Guid> criteria)
		{

			using (var cm = Database.GetConnectionManager(new PromotionalOfficeRepositoryContext(criteria.Value)))
			{
				using (var cmd = cm.CreateCommand())
				{
					cmd.CommandText = "SELECT ArticleExportTargetId, TargetName FROM ArticleExportTarget";
					cmd.CommandType = System.Data.CommandType.Text;

					using (var dr = cmd.ExecuteReader())
					{
						// The list is read-only after loading, so it is unlocked for the adds and
						// list-changed events are muted, then both are restored.
						IsReadOnly = false;
						RaiseListChangedEvents = false;

						while (dr.Read())
							Add(new NameValuePair((ExportTargets)dr.GetInt32(0), dr.GetString(1)));

						IsReadOnly = true;
						RaiseListChangedEvents = true;
					}
				}
			}
		}


		public static ArticleExportTargetList LoadList(Guid companyId)
		{
			return DataPortal.Fetch<ArticleExportTargetList>(new SingleCriteria<ArticleExportTargetList, Guid>(companyId));
		}

		#endregion

	}
}
