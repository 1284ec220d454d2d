/*
 * Builds a read-only list that maps each colour id to its name in one language, loaded through the
 * CSLA data portal. Both static GetList overloads pack their arguments into a private criteria
 * object, and DataPortal_Fetch uses it to shape the query. Colours with no translation in the
 * requested language still appear, under the text 'TranslationMissing'.
 */
using System;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

using Beldelin.PromotionalOffice.Common;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    /// <summary>
    /// Keys are ColorId values read as Int64, and values are the translated names; the private
    /// constructor leaves GetList as the only way to obtain an instance.
    /// </summary>
    [Serializable]
    public class Colors : NameValueListBase<long, string>
    {
		#region SERVER-SIDE
        /// <summary>
        /// Carries the filter and language from GetList to DataPortal_Fetch; both fields are
        /// readonly, so a criteria object cannot change after it is built.
        /// </summary>
        [Serializable]
        private class GetColorsCriteria
        {
            private readonly PrimaryReferenceType _primaryReference;
            private readonly Language _language;

            private GetColorsCriteria()
            {
            }

            public GetColorsCriteria(PrimaryReferenceType primaryReference, Language language)
            {
                _primaryReference = primaryReference;
                _language = language;
            }

            public PrimaryReferenceType PrimaryReference { get { return _primaryReference;} }
            public Language Language { get{ return _language;} }

        }

		private void DataPortal_Fetch(GetColorsCriteria criteria)
        {
            // The list is read-only once fetched, so Add would fail while IsReadOnly is true; both
            // flags are saved here and put back after the reader loop. Turning off ListChanged
            // events stops one event from firing per added row.
            var wasReadOnly = this.IsReadOnly;
            var raisedListChangedEvents = this.RaiseListChangedEvents;
            this.IsReadOnly = false;
            this.RaiseListChangedEvents = false;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
				    // The LEFT OUTER JOIN keeps colours that have no ColorLanguage row for
				    // @Language, and COALESCE gives them a placeholder name instead of NULL.
				    cmd.CommandText = @"
SELECT  
    c.ColorId, 
    COALESCE(cl.Value,'TranslationMissing') 
FROM 
    [Color] AS c
    LEFT OUTER JOIN [ColorLanguage] AS cl
        ON 
                cl.[ColorId] = c.[ColorId]
            AND
                cl.Language = @Language";

                    // None means no filter: every colour is returned. Otherwise the reference
                    // type's colours plus those with type id 1 are included.
                    if (criteria.PrimaryReference != PrimaryReferenceType.None)
                    {
                        // The WHERE clause is appended after the join's ON condition, so it
                        // filters colours, not translations.
                        cmd.CommandText = String.Format("{0} WHERE (c.PrimaryReferenceTypeId= @PrimaryReferenceType OR c.PrimaryReferenceTypeId = 1)  ", cmd.CommandText);
                        cmd.Parameters.Add("@PrimaryReferenceType", SqlType.Int).Value = criteria.PrimaryReference;
                    }

                    // Only the culture's two-letter language name is matched against
                    // ColorLanguage.Language, so for example German cultures of any region all
                    // send "de".
                    cmd.Parameters.Add("@Language", SqlType.VarChar, 15).Value = criteria.Language.Culture.TwoLetterISOLanguageName;

                    using (var reader = cmd.ExecuteSafeReader())
					{
                        while (reader.Read())
						{
                            Add(new NameValuePair(reader.GetInt64(0), reader.GetString(1)));
						}
					}
                }
            }
            this.IsReadOnly = wasReadOnly;
            this.RaiseListChangedEvents = raisedListChangedEvents;
        }
		#endregion

        public static Colors GetList(Language language)
        {
            // None adds no WHERE clause, so every colour is returned.
            return DataPortal.Fetch<Colors>(new GetColorsCriteria(PrimaryReferenceType.None, language));
        }

        public static Colors GetList(PrimaryReferenceType primaryReference, Language language)
        {
            return DataPortal.Fetch<Colors>(new GetColorsCriteria(primaryReference, language));
        }

		private Colors()
		{
		}
    }
}
