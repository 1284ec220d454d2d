/*
 * Builds a read-only list of size ids paired with their names in one language, optionally limited
 * to a primary reference type. GetList wraps its arguments in criteria and calls the data portal
 * fetch, which runs DataPortal_Fetch. That method lifts the read-only flag and turns off change
 * events, fills the list from a SQL query, and then puts both settings back.
 */
using System;
using System.Text;
using System.Data.SqlClient;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// Each pair maps a SizeId to its text in the requested language.
    /// </summary>
    [Serializable()]
    public class Sizes : NameValueListBase<long, string>
    {
		#region Factory Methods

        private Sizes()
        { 
          /* require use of factory methods */ 
        }

        #region Data Access

        [Serializable]
        private class GetSizesCriteria
        {
            private readonly PrimaryReferenceType _primaryReferenceType;
            private readonly Language _language;

            private GetSizesCriteria() { }

            public GetSizesCriteria(PrimaryReferenceType primaryReferenceType, Language language)
            {
                _primaryReferenceType = primaryReferenceType;
                _language = language;
            }

            public PrimaryReferenceType PrimaryReferenceType
            {
                get { return _primaryReferenceType; }
            }

            public Language Language
            {
                get { return _language; }
            }
        }

        /// <summary>
        /// IsReadOnly has to be lifted, because NameValueListBase rejects Add while the list is
        /// read-only.
        /// </summary>
        private void DataPortal_Fetch(GetSizesCriteria criteria)
        {
            // save IsReadOnly value and reset it to false
            bool saveIsReadOnly = this.IsReadOnly;
            bool saveRaiseListChangedEvents = this.RaiseListChangedEvents;

            this.IsReadOnly = false;
            this.RaiseListChangedEvents = false;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // The left join keeps sizes that have no row in the requested language; for
                    // those, COALESCE supplies the text 'TranslationMissing'.
                    cmd.CommandText =
@"
SELECT  
    s.[SizeId], 
    COALESCE(sl.Value,'TranslationMissing') 
FROM 
    [Size] AS s
    LEFT OUTER JOIN [SizeLanguage] AS sl
        ON 
                sl.[SizeId] = s.[SizeId]
            AND
                sl.Language = @Language";

                    // None means no filter; any other type returns its own sizes plus those
                    // with reference type id 1.
                    if ( criteria.PrimaryReferenceType != PrimaryReferenceType.None)
                    {
                        // The enum value is passed as an Int parameter.
                        cmd.Parameters.Add("@PrimaryReferenceType", Devart.Data.SqlServer.SqlType.Int).Value = criteria.PrimaryReferenceType;
                        // The WHERE clause is appended after the join condition, so it filters
                        // sizes rather than translations.
                        cmd.CommandText = String.Format("{0} WHERE (s.PrimaryReferenceTypeId= @PrimaryReferenceType OR s.PrimaryReferenceTypeId = 1)  ", cmd.CommandText);
                    }
                
                    // Sent as a two-letter ISO code, for example "en".
                    cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = criteria.Language.Culture.TwoLetterISOLanguageName;

                    // Column 0 must be a bigint to match GetInt64, and column 1 is never NULL
                    // because of the COALESCE.
                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                            this.Add(new NameValuePair(dr.GetInt64(0), dr.GetString(1)));
                    }
                }
            }
            
            // restore the value of IsReadOnly
            this.IsReadOnly = saveIsReadOnly;
            this.RaiseListChangedEvents = saveRaiseListChangedEvents;
        }

        #endregion // Data Access

        /// <summary>
        /// Shortcut for the unfiltered list.
        /// </summary>
        public static Sizes GetList(Language language)
        {
            return GetList(PrimaryReferenceType.None, language);
        }

        public static Sizes GetList(PrimaryReferenceType primaryReferenceType, Language language)
        {
            return DataPortal.Fetch<Sizes>(new GetSizesCriteria(primaryReferenceType, language));
        }

        #endregion // Factory Methods

    }
}
