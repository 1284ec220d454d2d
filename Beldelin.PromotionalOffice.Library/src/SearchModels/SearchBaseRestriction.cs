/*
 * Holds what limits a search to one related record: a type name, a value string, two display texts
 * and an optional object.
 */
using System;

namespace Beldelin.PromotionalOffice.Library.SearchModels
{
	[Serializable]
	public class SearchBaseRestriction
	{
		/// <summary>
		/// All four strings start empty, so reading them before they are set gives "" rather than
		/// null.
		/// </summary>
		string restrictionType = String.Empty;
		string restrictionValue = String.Empty;
		string showTextTranslated = String.Empty;
		string showTextNonTranslated = String.Empty;

		/// <summary>
		/// Internal, so only this library sets the type and value; factories store names such as
		/// "Order" or "Indent" here.
		/// </summary>
		internal string RestrictionType
		{
			get { return restrictionType; }
			set { restrictionType = value; }
		}

		internal string RestrictionValue
		{
			get { return restrictionValue; }
			set { restrictionValue = value; }
		}

		public string ShowTextTranslated
		{
			get { return showTextTranslated; }
			set { showTextTranslated = value; }
		}

		public string ShowTextNonTranslated
		{
			get { return showTextNonTranslated; }
			set { showTextNonTranslated = value; }
		}

		/// <summary>
		/// Not set by any factory here, so it stays null unless a caller assigns it.
		/// </summary>
		public object RestrictionObject { get; set; }
	}
}
