/*
 * A CSLA list of production sub-articles that is created empty through CreateList and searched by
 * primary key.
 */
using System;






using Csla;

using Beldelin.PromotionalOffice.Common;




namespace Beldelin.PromotionalOffice.Library.Models.ProductionManagement

{
    [Serializable]

    public class ProductionSubArticleList: DisposableBusinessListBase<ProductionSubArticleList, ProductionSubArticleItem>

    

    {



		#region Factory Methods

		internal static ProductionSubArticleList CreateList()

		{
			return new ProductionSubArticleList();
		}
		#endregion

        

		#region Search

        /// <summary>
        /// Scans the list in order and returns the first item with a matching id, or null if there
        /// is none.
        /// </summary>
        public ProductionSubArticleItem GetItem(long primaryId)
        {
            foreach (ProductionSubArticleItem item in this)
            {
                if (item.PrimaryId == primaryId)
                {
                    return item;
                }
            }

            return null;
        }



	    #endregion //Search



    }

}
