/*
 * Command definitions for the WeightUnit table. Listing and deleting use inline SQL text, while
 * insert and update name stored procedures from the StoredProcedures enum. Callers must supply the
 * @WeightUnitId parameter for Delete.
 */
using Beldelin.PromotionalOffice.Library.Helpers;
using System.Data;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	using TableEnums;

	internal static class SQLWeightUnit
	{
		internal static SQLParams GetList = SQLParams.Create("SELECT * FROM WeightUnit", CommandType.Text);
		internal static SQLParams CreateNew = SQLParams.Create(StoredProcedures.CSLA_WeightUnit_Insert.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Update = SQLParams.Create(StoredProcedures.CSLA_WeightUnit_Update.ToString(), CommandType.StoredProcedure);
		internal static SQLParams Delete = SQLParams.Create(@"DELETE FROM [WeightUnit] WHERE [WeightUnitId] = @WeightUnitId", CommandType.Text);
	}
}
