/*
 * Loads and saves every ArticleAutoAdd row as an editable CSLA root list of ArticleAutoAddItem
 * objects. GetList fetches all rows and turns each into an item through ArticleAutoAddItem.Fetch.
 * Saving hands every changed, new or deleted item to its Child_ methods.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;


namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleAutoAddItemCollection : BusinessBindingListBase<ArticleAutoAddItemCollection, ArticleAutoAddItem>
    {
        public static ArticleAutoAddItemCollection GetList()
        {
            return DataPortal.Fetch<ArticleAutoAddItemCollection>();
        }

        protected void DataPortal_Fetch()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var cmd = cm.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
					// WITH(NOLOCK) reads without shared locks, so uncommitted rows can appear;
					// this column order is what ArticleAutoAddItem.Fetch receives for each row.
					cmd.CommandText = @"
SELECT 
	[ArticleAutoAdd].[AutoAddId] ,
	[ArticleAutoAdd].[LinkArticleColorSizeId] ,
	[ArticleAutoAdd].[QuantityAmount] ,
	[ArticleAutoAdd].[QuantityUnit] ,
	[ArticleAutoAdd].[UseProductSupplier] ,
	[ArticleAutoAdd].[PrintPositionPredefine] ,
	[ArticleAutoAdd].[PrintPricePredefine] 
FROM
	[ArticleAutoAdd] WITH(NOLOCK)";
        			using (var dr = new SafeDataReader(cmd.ExecuteReader()))
        			{
        				while (dr.Read())
        				{
            				Add(ArticleAutoAddItem.Fetch(dr));
        				}
       				}
                }
            }
        }

        protected override void DataPortal_Update()
        {
            // List change events are switched off while items are saved, so bound views are not
            // notified of each change, and switched back on afterwards.
            RaiseListChangedEvents = false;
			using (Database.GetConnectionManager())
			{   
                Child_Update();
            }
            RaiseListChangedEvents = true;
        }

        protected override object AddNewCore()
        {
            var result = ArticleAutoAddItem.Create();
            Add(result);
            return result;
        }
    }
}
