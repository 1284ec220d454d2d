/*
 * Holds the stored-procedure command definitions for stock receipts, one for fetching receipt
 * details by id and one for booking a receipt by article.
 */
using System.Data;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries
{
	internal class SQLStockReceipt
	{
		/// <summary>
		/// Each field pairs the text of a StoredProcedures enum member with
		/// CommandType.StoredProcedure, so the procedure name always matches the enum member's
		/// name.
		/// </summary>
		internal static SQLParams GetDetailsById = SQLParams.Create(StoredProcedures.CSLA_StockReceipt_GetDetailsById.ToString(),
			CommandType.StoredProcedure);

		internal static SQLParams BookByArticle = SQLParams.Create(
			StoredProcedures.CSLA_StockReceipt_BookByLinkArticleColorSizeId.ToString(), CommandType.StoredProcedure);
	}
}
