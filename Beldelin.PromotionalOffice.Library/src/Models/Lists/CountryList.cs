using Csla;
using System;
using System.Collections.Generic;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    /// <summary>
    /// This class contains over all country information
    /// </summary>
    [Serializable]
    public class Country
    {
        /// <summary>
        /// Columns are read by position, so the SELECT in GetCountryListCommand must keep the order
        /// id, name, LKZ, IsInEU.
        /// </summary>
        internal Country(Csla.Data.SafeDataReader reader)
        {
            CountryId = reader.GetInt32(0);
            CountryName = reader.GetString(1);
            Lkz = reader.GetString(2);
            IsInEU = reader.GetBoolean(3);
        }

        /// <summary>
        /// Copies only CountryId and Lkz; CountryName stays null and IsInEU stays false.
        /// </summary>
        internal Country(Country orig)
        {
            CountryId = orig.CountryId;
            Lkz = orig.Lkz;
        }

        /// <summary>
        /// Country Id
        /// </summary>
        public int CountryId { get; private set; }

        /// <summary>
        /// Country (raw) Name
        /// </summary>
        public string CountryName { get; private set; }

        /// <summary>
        /// LandeKennZeichen
        /// </summary>
        public string Lkz { get; private set; }

        /// <summary>
        /// Determines is the Country in the VAT Block for the EU
        /// </summary>
        public bool IsInEU { get; private set; }

        /// <summary>
        /// Returns the normal showable name
        /// </summary>
        public string CountryNameTranslated
        {
            get { return TranslatorClass.GetLanguageString(CountryName); }
        }

        public string IsoCode
        {
            get { return CountryList.GetCountryCode(CountryId); }
        }
    }

    /// <summary>
    /// CommandClass for countrylist
    /// </summary>
    [Serializable]
    class GetCountryListCommand : CommandBase<GetCountryListCommand>
    {
        public GetCountryListCommand()
        {
            Countries = new CountryList();
        }

        /// <summary>
        /// Return value listing the countrylist
        /// </summary>
        public CountryList Countries { get; private set; }

        protected override void DataPortal_Execute()
        {
            using (var cm = Beldelin.PromotionalOffice.DataLayer.Database.GetConnectionManager())
            {
                using (var selectCmd = cm.CreateCommand())
                {
                    // Reads every country without a filter, once per process, to fill the cache in
                    // CountryList.
                    selectCmd.CommandText = @"
SELECT 
    [Country].[CountryId],
    [Country].[Name],
    [Country].[LKZ],
    [Country].[IsInEU]
FROM 
    [Country]";

                    selectCmd.CommandType = System.Data.CommandType.Text;
                    using (var dr = new Csla.Data.SafeDataReader(selectCmd.ExecuteReader()))
                    {
                        while (dr.Read())
                            Countries.Add(new Country(dr));
                    }
                }
            }
        }
    }

    /// <summary>
    /// List of all countries
    /// </summary>
    [Serializable]
    public class CountryList : List<Country>
    {
        /// <summary>
        /// Cache shared by the whole process; it is loaded once and never refreshed.
        /// </summary>
        static volatile CountryList countryList;

        static readonly object countryListLock = new object();

        ///<summary>
        /// Return a specific County
        /// </summary>
        public static Country GetCountry(int countryId)
        {
            return GetCountryList().GetById(countryId);
        }

        private Country GetById(int countryId)
        {

            foreach (Country item in this)
                if (item.CountryId == countryId)
                    return item;

            // An unknown id throws, so callers never get null back.
            throw new IndexOutOfRangeException(@"CountryNotFound:" + countryId);
        }

        private void LoadList()
        {
            var data = DataPortal.Execute(new GetCountryListCommand());
            // Replaces the static reference with the loaded list, not with the instance that
            // LoadList was called on.
            countryList = data.Countries;
        }

        /// <summary>
        ///countrylist only values
        /// </summary>
        public static CountryList GetCountryList()
        {
            if (countryList == null)
            {
                // The field is only assigned the fully loaded list, and a shared lock object
                // ensures only one thread loads it.
                lock (countryListLock)
                {
                    if (countryList == null)
                        new CountryList().LoadList();
                }
            }

            return countryList;

        }

        /// <summary>
        /// Value from listentry
        /// </summary>
        public string Value(int countryId)
        {
            return GetById(countryId).CountryName;
        }

        public static string GetCountryName(int countryId)
        {
            return GetCountryList().Value(countryId);
        }

        public static string GetLKZ(int id)
        {
            return GetCountry(id).Lkz;
        }

        /// <summary>
        /// return country
        /// </summary>
        /// <param name="lkz">countrysign</param>
        public static int GetCountryIdByLKZ(string lkz)
        {
            foreach (Country country in GetCountryList())
            {
                // Exact, case-sensitive comparison; the first match wins if an LKZ appears twice.
                if (country.Lkz.Equals(lkz))
                {
                    return country.CountryId;
                }
            }
            throw new ArgumentOutOfRangeException("lkz", lkz, "This LKZ doesn't exist");
        }


        /// <summary>
        /// Returns if the country with the given country
        /// id is in the VAT Block with the given country id
        /// </summary>
        /// <param name="toCountryId">which country gets your order</param>
        /// <param name="fromCountryId">from which country you buys your products</param>
        /// <returns></returns>
        public static bool CalculateMwst(int toCountryId, int fromCountryId)
        {
            // Goes to the database on every call; this result is not cached like the country list.
            var command = DataPortal.Execute(new CalculateMwstCommand(toCountryId, fromCountryId));
            return command.Result;
        }

        /// <summary>
        /// Gets the Iso 3166-1 alphabetic 2 value for a given country id
        /// </summary>
        /// <param name="countryId"></param>
        /// <returns></returns>
        public static string GetCountryCode(int countryId)
        {
            return CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.IsoCode31662).GetCode(countryId);
        }

        /// <summary>
        /// Gets the Iso 3166-1 numeric value for a given country id
        /// </summary>
        /// <param name="countryId"></param>
        /// <returns></returns>
        public static string GetCountryCodeIso3166Numeric(int countryId)
        {
            return CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.IsoCode3166Numeric).GetCode(countryId);
        }

        /// <summary>
        /// Gets Diamant specific number code for a given country id
        /// </summary>
        /// <param name="countryId"></param>
        /// <returns></returns>
        public static string GetCountryCodeDiamant(int countryId)
        {
            return CountryCodeList.GetList(CountryCodeList.CountryCodeListTypeEnum.DiamantNumberCode).GetCode(countryId);
        }
    }
}
