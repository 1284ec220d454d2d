/*
 * Builds a read-only list of dispatch types in one language through the CSLA data portal, and
 * looks items up by id or by show text. GetList turns the current user's culture into a Language
 * and passes it to GetDispatchTypeList, which wraps it in a criteria object for DataPortal_Fetch.
 * That method runs one query that prefers translated text and falls back to the base row. It then
 * creates one dispatchTypeInfo per row through Load and Child_Fetch. While the list fills, it is
 * unlocked and its change events are off, and afterwards it is set back.
 */
#region using

using System;
using Csla;
using Csla.Data;

using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Interfaces;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.Security;
#endregion

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// One read-only dispatch type row. Its private setters use LoadProperty, so values are stored
    /// without rule or authorization checks, and only Child_Fetch assigns them.
    /// </summary>
    [Serializable]
    public class dispatchTypeInfo : ReadOnlyBase<dispatchTypeInfo>, IDispatchType
    {
        public static PropertyInfo<long> DispatchTypeIdProperty = RegisterProperty<long>(p => p.DispatchTypeId);
        public long DispatchTypeId
        {
            get { return GetProperty(DispatchTypeIdProperty); }
            private set { LoadProperty(DispatchTypeIdProperty, value); }
        }

        public static PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
        public string Show
        {
            get { return GetProperty(ShowProperty); }
            private set { LoadProperty(ShowProperty, value); }
        }

        public static PropertyInfo<string> DescriptionProperty = RegisterProperty<string>(p => p.Description);
        public string Description
        {
            get { return GetProperty(DescriptionProperty); }
            private set { LoadProperty(DescriptionProperty, value); }
        }

        private dispatchTypeInfo()
        {
        }

        /// <summary>
        /// Reads columns by position, so it depends on the SELECT order: id, show, description.
        /// Reordering the query columns would load wrong values or fail on the type casts.
        /// </summary>
        private void Child_Fetch(SafeDataReader rd)
        {
            DispatchTypeId = rd.GetInt64(0);
            Show = rd.GetString(1);
            Description = rd.GetString(2);
        }

        /// <summary>
        /// Called once per row while DataPortal_Fetch is reading. FetchChild hands the reader,
        /// already positioned on a row, to Child_Fetch.
        /// </summary>
        internal static dispatchTypeInfo Load(SafeDataReader dr)
        {
            return DataPortal.FetchChild<dispatchTypeInfo>(dr);
        }
    }

    [Serializable]
    public class DispatchTypeList : ReadOnlyListBase<DispatchTypeList, dispatchTypeInfo>
    {
        /// <summary>
        /// The language this list was fetched for, stored at the start of DataPortal_Fetch.
        /// </summary>
        private Language language;
        public static bool CanGetObject()
        {
            return true;
        }

        private DispatchTypeList()
        {
        }

        public static DispatchTypeList GetDispatchTypeList(Language language)
        {
            return DataPortal.Fetch<DispatchTypeList>(new GetDispatchTypeListCriteria(language));
        }

        /// <summary>
        /// Carries the requested language across the data portal, which is why it is serializable.
        /// </summary>
        [Serializable]
        private class GetDispatchTypeListCriteria
        {
            private readonly Language _language;
            private GetDispatchTypeListCriteria()
            { /* required by MobileFormatter
                                         * because class is private need to provide not public
                                         * constructor for MobileFormatter
                                         */
            }

            public GetDispatchTypeListCriteria(Language language)
            {
                _language = language;

            }

            public Language Language { get { return _language; } }
        }

        /// <summary>
        /// The whole fetch runs inside a TransactionScope because of this attribute.
        /// </summary>
        [Transactional(TransactionalTypes.TransactionScope)]
        private void DataPortal_Fetch(GetDispatchTypeListCriteria criteria)
        {
            language = criteria.Language;
            // The current flags are saved because the list rejects Add while IsReadOnly is true.
            // Events are silenced so bound controls are not notified once per row.
            var rlce = RaiseListChangedEvents;
            bool oldIsReadOnly = IsReadOnly;
            RaiseListChangedEvents = false;
            IsReadOnly = false;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    // The language test sits in the ON clause of the LEFT OUTER JOIN, so every
                    // DispatchType row is kept even when it has no translation. COALESCE then
                    // falls back to the base Show and Description. If the test were in a WHERE
                    // clause, untranslated types would drop out of the list.
                    cmd.CommandText = @"
SELECT 
    [DispatchType].[DispatchTypeId],
    COALESCE([DispatchTypeTranslation].[Show], [DispatchType].[Show]),
    COALESCE([DispatchTypeTranslation].[Description], [DispatchType].[Description])
FROM 
    [DispatchType]
    LEFT OUTER JOIN [DispatchTypeTranslation] 
        ON 
                [DispatchType].[DispatchTypeId] = [DispatchTypeTranslation].[DispatchTypeId]
            AND
                [DispatchTypeTranslation].[Language] =  @languageId";
                    cmd.Parameters.Add("@languageId", Devart.Data.SqlServer.SqlType.VarChar, 15).Value = criteria.Language;

                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            Add(dispatchTypeInfo.Load(dr));
                        }
                    }
                }
            }

            // Restores the saved flags so the filled list is locked and raises events again.
            IsReadOnly = oldIsReadOnly;
            RaiseListChangedEvents = rlce;
        }

        /// <summary>
        /// Uses the user's two-letter ISO language name, for example "en", converted to Language,
        /// so the Show values match that user's translation.
        /// </summary>
        public static DispatchTypeList GetList()
        {
            return GetDispatchTypeList((Language) PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Linear scan over the list; on an empty list it returns false.
        /// </summary>
        public bool Contains(long dispatchTypeId)
        {
            foreach (dispatchTypeInfo dispatchType in this)
            {
                if (dispatchType.DispatchTypeId == dispatchTypeId)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the first item with a matching id, or null when there is none.
        /// </summary>
        public dispatchTypeInfo GetItem(long dispatchTypeId)
        {
            foreach (dispatchTypeInfo dispatchType in this)
            {
                if (dispatchTypeId == dispatchType.DispatchTypeId)
                {
                    return dispatchType;
                }
            }
            return null;
        }
        /// <summary>
        /// Compares with string ==, so the match is case-sensitive. It is made against the fetched
        /// text, which may be translated, so the same show value can match in one language and not
        /// in another.
        /// </summary>
        public dispatchTypeInfo GetItemByShow(string show)
        {
            foreach (dispatchTypeInfo dispatchType in this)
            {
                if (dispatchType.Show==show)
                {
                    return dispatchType;
                }
            }
            return null;
        }

        [Serializable]
        private class FilterCriteria
        {
            public FilterCriteria()
            { /* required by MobileFormatter
                                                * because class is private need to provide not public
                                                * constructor for MobileFormatter
                                                */
            }
        }
    }
}
