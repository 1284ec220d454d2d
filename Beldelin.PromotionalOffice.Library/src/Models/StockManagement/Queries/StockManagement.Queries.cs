/*
 * Collects the database commands used by the stock-management models, grouped into one small class
 * per entity. Each static field pairs a command text with its CommandType through
 * SQLParams.Create. Most texts are stored-procedure names taken from the StoredProcedures enum,
 * and one is an inline SELECT. The field initializers run once per class, no later than its first
 * access, so every reader of a field gets the same SQLParams reference. The public constructors
 * are empty, and since all members are static, callers use the fields without creating instances.
 */
using System.Data;

using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Library.Helpers;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement.Queries {
	/// <summary>
	/// Commands for Lieferschein headers: insert, stock change and detail fetch by id.
	/// </summary>
	class SQLLieferschein {
		#region Constructors
		public SQLLieferschein() {
		}
		#endregion

		#region Properties
		/// <summary>
		/// Enum ToString returns the member's name, so the procedure called is literally
		/// "CSLA_Lieferschein_Insert". Renaming an enum member therefore changes which procedure
		/// runs.
		/// </summary>
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Lieferschein_Insert.ToString(), CommandType.StoredProcedure);
		/// <summary>
		/// This is the only procedure in this file whose enum member has no CSLA_ prefix. It still
		/// follows the same name-to-procedure rule.
		/// </summary>
		internal static SQLParams StockChanging = SQLParams.Create(StoredProcedures.StockChanging.ToString(), CommandType.StoredProcedure);
		internal static SQLParams GetById = SQLParams.Create(StoredProcedures.CSLA_Lieferschein_GetDetailsById.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	class SQLLieferscheinBetterment {
		#region Constructors
		public SQLLieferscheinBetterment() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_LieferscheinBetterment_Insert.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	class SQLLieferscheinPosition {
		#region Constructors
		public SQLLieferscheinPosition() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_LieferscheinPosition_Insert.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	/// <summary>
	/// SQLOrder is the largest group here, covering fetch, update, insert, search and an id lookup.
	/// </summary>
	class SQLOrder {
		#region Constructors
		public SQLOrder() {
		}
		#endregion

		#region Properties
		internal static SQLParams GetById = SQLParams.Create(StoredProcedures.CSLA_Order_GetById.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_Order_Update.ToString(), CommandType.StoredProcedure);
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_Order_Insert.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Search = SQLParams.Create(StoredProcedures.CSLA_Order_Search.ToString(), CommandType.StoredProcedure);
		/// <summary>
		/// Maps indent-position ids to order ids, with plural ids as input. How the ids are passed
		/// depends on the caller's parameters.
		/// </summary>
		internal static SQLParams GetOrderIdsByIndentPositionIds = SQLParams.Create(StoredProcedures.CSLA_OrderIds_GetByIndentPositionIds.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	class SQLOrderBetterment {
		#region Constructors
		public SQLOrderBetterment() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_OrderBetterment_Insert.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_OrderBetterment_Update.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	class SQLOrderPosition {
		#region Constructors
		public SQLOrderPosition() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_OrderPosition_Insert.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_OrderPosition_Update.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	/// <summary>
	/// SQLPackingList is the one group that mixes stored procedures with inline SQL text.
	/// </summary>
	class SQLPackingList {
		#region Constructors
		public SQLPackingList() {
		}
		#endregion

		#region Properties
		internal static SQLParams Search = SQLParams.Create(StoredProcedures.CSLA_PackingListListView_Search.ToString(), CommandType.StoredProcedure);
		internal static SQLParams SearchByIndent = SQLParams.Create(@"SELECT * FROM [PackingListListView] WHERE [IndentId] = @IndentId", CommandType.Text);
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_PackingList_CreateNew.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_PackingList_Update.ToString(), CommandType.StoredProcedure);
		/// <summary>
		/// Fetches packing-list details by id. The name follows the GetDetailsById pattern also
		/// used for Lieferschein.
		/// </summary>
		internal static SQLParams GetById = SQLParams.Create(StoredProcedures.CSLA_PackingList_GetDetailsById.ToString(), CommandType.StoredProcedure);
		internal static SQLParams GetByOrderId = SQLParams.Create(StoredProcedures.CSLA_PackingList_GetByOrderId.ToString(), CommandType.StoredProcedure);
		/// <summary>
		/// Deletes a packing list through a stored procedure. It is one of only two Delete commands
		/// in this file.
		/// </summary>
		internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_PackingList_Delete.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	class SQLPackingListBetterment {
		#region Constructors
		public SQLPackingListBetterment() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_PackingListBetterment_Insert.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	class SQLPackingListPosition {
		#region Constructors
		public SQLPackingListPosition() {
		}
		#endregion

		#region Properties
		/// <summary>
		/// Like the other position groups, this one offers create and update but no delete.
		/// </summary>
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_PackingListPosition_CreateNew.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_PackingListPosition_Update.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	/// <summary>
	/// Holds only an insert command for stock receipt collections.
	/// </summary>
	class SQLStockReceiptCollection {
		#region Constructors
		public SQLStockReceiptCollection() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_StockReceiptCollection_Insert.ToString(), CommandType.StoredProcedure);
		#endregion
	}
	/// <summary>
	/// SQLStorageAreaPackingListPosition is the only position group here that also has a Delete
	/// command.
	/// </summary>
	class SQLStorageAreaPackingListPosition {
		#region Constructors
		public SQLStorageAreaPackingListPosition() {
		}
		#endregion

		#region Properties
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_StorageAreaPackingListPosition_Insert.ToString(), CommandType.StoredProcedure);
		/// <summary>
		/// Updates a storage-area position row through its own stored procedure.
		/// </summary>
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_StorageAreaPackingListPosition_Update.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Delete = SQLParams.Create(StoredProcedures.CSLA_StorageAreaPackingListPosition_Delete.ToString(), CommandType.StoredProcedure);
		#endregion
	}
}
