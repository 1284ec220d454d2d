using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.Lists
{
    /// <summary>
    /// Command class that calculates if two countries are in the VAT Block
    /// </summary>
    [Serializable]
    class CalculateMwstCommand : CommandBase<CalculateMwstCommand>
    {
        /// <summary>
        /// The Constructor
        /// </summary>
        /// <param name="toCountryId">delivery to this country</param>
        /// <param name="fromCountryId">deliverd from this country</param>
        public CalculateMwstCommand(int toCountryId, int fromCountryId)
        {
            ToCountryId = toCountryId;
            FromCountryId = fromCountryId;
        }

        /// <summary>
        /// delivery to this country
        /// </summary>
        private int ToCountryId { get; set; }

        /// <summary>
        /// deliverd from this country
        /// </summary>
        private int FromCountryId { get; set; }

        /// <summary>
        /// Determines if the two countries are in the VAT Block
        /// </summary>
        public bool Result { get; private set; }

        protected override void DataPortal_Execute()
        {
            using (var cm = Database.GetConnectionManager())
            {
                using (var selectCmd = cm.CreateCommand())
                {
                    // The direction of the lookup matters: a row stored for one pair of countries
                    // does not imply a row for the reversed pair.
                    selectCmd.CommandText = @"SELECT * FROM [CountryToCountryForVat] where [FromCountryId] = @FromCountryId AND  [ToCountryId] = @ToCountryId";
                    selectCmd.CommandType = System.Data.CommandType.Text;
                    selectCmd.Parameters.AddWithValue("FromCountryId", FromCountryId);
                    selectCmd.Parameters.AddWithValue("ToCountryId", ToCountryId);
                    using (var dr = new Csla.Data.SafeDataReader(selectCmd.ExecuteReader()))
                    {
                        // True as soon as at least one matching row exists; no row leaves Result
                        // at its default of false.
                        if (dr.Read())
                        {
                            Result = true;
                        }
                    }
                }
            }
        }
    }
}
