/*
 * Loads every delivery term into a read-only list, with its display text and description in a
 * chosen language. GetList() takes the language from the current user's culture, and
 * GetList(language) sends it through the data portal inside a GetDeliveryTermListCriteria.
 * DataPortal_Fetch runs a query that uses the translated text where one exists and the base text
 * where it does not. It then builds one child DeliveryTerm per row. GetItem and GetItemByShow
 * search the loaded items one by one.
 */
using System;
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;
using System.Linq.Expressions;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// DeliveryTermList (read only list).
    /// </summary>
    /// <remarks>
    /// This class is a root collection.
    /// </remarks>
    [Serializable]
    public class DeliveryTermList : ReadOnlyListBase<DeliveryTermList, DeliveryTerm>
    {

        #region Collection Business Methods

        /// <summary>
        /// Determines whether the collection can be retrieved.
        /// </summary>
        public static bool CanGetObject()
        {
            // Returns true with no permission check.
            return true;
        }

        #endregion
        #region Factory Methods
        private DeliveryTermList()
        { }

        public static DeliveryTermList GetList()
        {
            // Uses the two-letter code of the user's culture, for example "de" for a de-DE
            // culture, converted to Language.
            return DeliveryTermList.GetList((Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName);
        }

        #endregion

        #region Data Access

        /// <summary>
        /// Loads a DeliveryTermList collection from the database.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(GetDeliveryTermListCriteria criteria)
        {
            // The list is read-only and would raise a change event for every Add, so both settings
            // are saved and switched off here, then put back at the end.
            var oldRLEStatus = this.RaiseListChangedEvents;
            var oldIsReadOnly = this.IsReadOnly;
            this.RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var cn = Database.GetConnectionManager())
            {
                using (var cmd = cn.CreateCommand())
                {
                    // The LEFT OUTER JOIN keeps terms that have no translation in the requested
                    // language, and COALESCE then falls back to the base Show and Description. The
                    // column order has to match the positions read in DeliveryTerm.Child_Fetch.
                    cmd.CommandText =
                        "\r\nSELECT \r\n    [DeliveryTerm].[DeliveryTermId],\r\n    COALESCE([DeliveryTermTranslation].[Show], [DeliveryTerm].[Show]),\r\n    COALESCE([DeliveryTermTranslation].[Description], [DeliveryTerm].[Description])\r\nFROM \r\n    [DeliveryTerm]\r\n    LEFT OUTER JOIN [DeliveryTermTranslation] \r\n        ON \r\n            [DeliveryTerm].[DeliveryTermId] = [DeliveryTermTranslation].[DeliveryTermId]\r\n            AND\r\n            [DeliveryTermTranslation].[Language] = @Language\r\n";
                    // The language goes in as a VarChar parameter of length 15.
                    cmd.Parameters.Add("@Language", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = criteria.Language;

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            // Each row is turned into a child object while the reader is on that
                            // row.
                            this.Add(DeliveryTerm.GetDeliveryTerm(dr));
                        }
                    }
                }
            }

            // Restores the flags in the reverse order they were changed, so events come back on
            // only after read-only is set again.
            this.IsReadOnly = oldIsReadOnly;
            this.RaiseListChangedEvents = oldRLEStatus;
        }

        /// <summary>
        /// Liest alle verfügbaren Lieferbedingungen.
        /// </summary>
        /// <returns>Liste der verfügbaren Lieferbedingungen</returns>
        public static DeliveryTermList GetList(Language language)
        {
            return DataPortal.Fetch<DeliveryTermList>(new GetDeliveryTermListCriteria(language));
        }
        #endregion

        #region FilterCriteria

        [Serializable]
        class FilterCriteria
        {

        }

        #endregion

        #region GetDeliveryTermListCriteria

        [Serializable]
        class GetDeliveryTermListCriteria
        {
            private readonly Language _language;

            private GetDeliveryTermListCriteria()
            { }

            public GetDeliveryTermListCriteria(Language language)
            {
                Guard.IsNotNull(language, "language");
                _language = language;
            }

            public Language Language
            {
                get { return _language; }
            }
        }

        #endregion




        /// <summary>
        /// Linear scan that returns the first term with a matching id, or null when none matches.
        /// </summary>
        public DeliveryTerm GetItem(long deliveryTermId)
        {
            foreach (DeliveryTerm item in this)
            {
                if (deliveryTermId == item.DeliveryTermId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Uses string ==, so the match is ordinal and case-sensitive; it returns the first match,
        /// or null when none matches.
        /// </summary>
        public DeliveryTerm GetItemByShow(string show)
        {
            foreach (DeliveryTerm item in this)
            {
                if (item.Show == show)
                {
                    return item;
                }
            }
            return null;
        }





    }
}
