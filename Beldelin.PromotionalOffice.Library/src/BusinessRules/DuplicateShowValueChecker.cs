/*
 * Decides whether a display value is already taken in the table named by `_duplicateShowValue` by
 * a row other than the one being edited. It does this by querying matching rows and comparing each
 * row's `<table>Id` column with the current id.
 */
using System.Collections.Generic;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.Base;

namespace Beldelin.PromotionalOffice.Library.BusinessRules
{
	internal class DuplicateShowValueChecker
	{
		private readonly string _duplicateShowValue;

		internal DuplicateShowValueChecker(string duplicateShowValue)
		{
			_duplicateShowValue = duplicateShowValue;
		}

		/// <summary>
		/// Builds the id column name by appending "Id" to the table name, so "Country" gives
		/// "CountryId". It returns true as soon as any returned row has a different id. No rows, or
		/// only the row with `idValue` itself, gives false.
		/// </summary>
		public bool IsDuplicate(string showValue, long idValue)
		{
			var idField = _duplicateShowValue + "Id";

			var parameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter(_duplicateShowValue, "Show", "Show", showValue);
			parameter.AddField(idField);
			List<Dictionary<string, object>> results = GetValueFromTableCommand.Execute(parameter);
			foreach (var result in results)
			{
				// Both ids are compared as strings, with the long formatted in the invariant
				// culture. So 42 matches a stored 42 whatever the current culture is.
				if (result[idField].ToString() != idValue.ToString(CultureInfo.InvariantCulture))
				{
					return true;
				}
			}
			return false;
		}
	}
}
