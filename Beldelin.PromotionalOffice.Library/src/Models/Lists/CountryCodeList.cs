using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
	/// <summary>
	/// In this list are countries and their country codes
	/// </summary>
	[Serializable]
	public class CountryCodeList : Dictionary<int, string>
	{
		/// <summary>
		/// Enumeration which has value of type of code in this list
		/// </summary>
		public enum CountryCodeListTypeEnum
		{
			/// <summary>
			/// Member names are used verbatim as column names of the Country table, so renaming one
			/// breaks the query.
			/// </summary>
			IsoCode3166Numeric,
			DiamantNumberCode,
			IsoCode31662
		}

		/// <summary>
		/// Gets the type of code in this list (IsoCode3166Numeric, DiamantNumberCode...)
		/// </summary>
		public CountryCodeListTypeEnum ListType { get; private set; }
	
		#region Constructors
		protected CountryCodeList()
		{

		}

		/// <summary>
		/// Needed so the dictionary can be rebuilt when serialized; ListType is not restored by
		/// this constructor.
		/// </summary>
		protected CountryCodeList(SerializationInfo info, StreamingContext context) : base(info, context)
		{
 
		}
		internal CountryCodeList(CountryCodeListTypeEnum listType)
		{
			this.ListType = listType;
		} 
		#endregion

		#region Factory Methods
		/// <summary>
		/// Cache of one loaded list per code type, kept for the process lifetime and never
		/// refreshed.
		/// </summary>
		private static Dictionary<CountryCodeListTypeEnum, CountryCodeList> countryCodeListDictionary;

		/// <summary>
		/// Gets list of country and their codes
		/// </summary>
		/// <param name="listType">Which code do you need</param>
		/// <returns>List of countries and their codes</returns>
		public static CountryCodeList GetList(CountryCodeListTypeEnum listType)
		{
			if (countryCodeListDictionary == null)
			{
				countryCodeListDictionary = new Dictionary<CountryCodeListTypeEnum, CountryCodeList>();
			}

			// Check, lock, check again so that two callers do not both load and add the same type;
			// the second Add would throw on a duplicate key.
			if (!(countryCodeListDictionary.ContainsKey(listType)))
			{
				lock (countryCodeListDictionary)
				{
					if (!(countryCodeListDictionary.ContainsKey(listType)))
					{
						countryCodeListDictionary.Add(listType, LoadList(listType));
					}
				}
			}

			return countryCodeListDictionary[listType];
		}

		private static  CountryCodeList LoadList(CountryCodeListTypeEnum listType)
		{
			return GetCountryCodeListCommand.Execute(listType);
		}

		#endregion
		#region Public Methods

		/// <summary>
		/// Gets the country code of country by his ID
		/// </summary>
		/// <param name="countryId">Country ID</param>
		/// <returns>Country code of wanted country</returns>
		public string GetCode(int countryId)
		{
			return this[countryId];
		}

		/// <summary>
		/// Gets the country ID by it's country code
		/// </summary>
		/// <param name="code">Country code</param>
		/// <returns>ID of country with this code</returns>
		public int GetCountryIdByCode(string code)
		{
			// Linear scan returning the first country whose code matches exactly (case sensitive);
			// with duplicate codes the first one enumerated wins.
			foreach (var keyValuePair in this)
			{
				if (keyValuePair.Value == code)
				{
					return keyValuePair.Key;
				}
			}
			// A code absent from the list throws instead of returning a default id.
			throw new ArgumentOutOfRangeException("code", code, "CodeNotFoundInList");
		}	   
		#endregion
	}
}
