/*
 * Loads a read-only list of sizes, each with its text in one language, through the CSLA data
 * portal and caches it on the client. GetList without arguments uses the current user's language.
 * On the client, GetList(language) reuses one static cached list while it is under five minutes
 * old and in the same language; in any other execution location it fetches on every call.
 * DataPortal_Fetch fills the list from a join of sizes and their language texts, and
 * GetFilteredList and GetItem search a loaded list.
 */
using Csla;
using Beldelin.PromotionalOffice.Common.Security;
using Beldelin.PromotionalOffice.DataLayer;
using System;
using Beldelin.PromotionalOffice.Common;
using DevartSQLType = Devart.Data.SqlServer.SqlType;

namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    [Serializable]
    public class SizeSelectionList : ReadOnlyListBase<SizeSelectionList, SizeSelectionItem>
    {
        /// <summary>
        /// Starts at MinValue, so the first client call always finds the cache expired.
        /// </summary>
        private static DateTime cachedListUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Holds the list of whichever language was requested last; a call with a different
        /// language loads the list again.
        /// </summary>
        private static SizeSelectionList cachedList;
        /// <summary>
        /// Two-letter ISO code of the cached list's language, compared against the requested
        /// language's code on each client call.
        /// </summary>
        private static string cachedListLanguage;

        /// <summary>
        /// Criteria object the data portal hands to DataPortal_Fetch; it is serializable because
        /// the fetch may run in another process.
        /// </summary>
        [Serializable]
        protected class SizeSelectionListCriteria
        {
            public Language LanguageId { get; set; }

            public SizeSelectionListCriteria(Language languageId)
            {
                LanguageId = languageId;
            }
        }

        public SizeSelectionList()
        { }

        public static SizeSelectionList GetList()
        {
            // Casts the user's two-letter ISO language name to Language and defers to the overload
            // below.
            return GetList((Language)PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName);
        }

        public static SizeSelectionList GetList(Language languageId)
        {
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                // Reloads when the cache is older than five minutes, empty, or in another
                // language. For example, if a list was loaded in "de" three minutes ago, a "de"
                // call returns it, but an "en" call or a "de" call six minutes after the load
                // fetches again.
                if (cachedListUpdateTime < DateTime.Now.AddMinutes(-5) || cachedList == null
                    || cachedListLanguage != languageId.Culture.TwoLetterISOLanguageName)
                {
                    // The update time and language are set only after LoadList returns, so a load
                    // that throws leaves the previous cache in place.
                    cachedList = LoadList(languageId);
                    cachedListUpdateTime = DateTime.Now;
                    cachedListLanguage = languageId.Culture.TwoLetterISOLanguageName;
                }
                return cachedList;
            }

            // Outside the client the list is never cached, so each call queries the database.
            return LoadList(languageId);
        }

        private static SizeSelectionList LoadList(Language languageId)
        {
            try
            {
                // The data portal creates the list and runs DataPortal_Fetch with this criteria.
                return DataPortal.Fetch<SizeSelectionList>(new SizeSelectionListCriteria(languageId));
            }
            catch (DataPortalException ex)
            {
                // Rethrows the inner business exception so callers see the original error instead
                // of the portal wrapper.
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Builds the list from the current user's language list, not from this instance, and keeps
        /// sizes of the given type plus those of type Empty, which apply to every type.
        /// </summary>
        public SizeSelectionList GetFilteredList(PrimaryReferenceType article)
        {
            // The result is a new list that holds the same item objects as the full list. It is
            // unlocked and silenced while it is filled, then locked again below.
            SizeSelectionList res = new SizeSelectionList();
            res.IsReadOnly = false;
            res.RaiseListChangedEvents = false;

            // Reads through the static GetList for the user's language, so filtering a list loaded
            // in another language still returns items in the user's language.
            SizeSelectionList list = SizeSelectionList.GetList();

            foreach (SizeSelectionItem ssitm in list)
            {
                // An item whose type is Empty matches every article type.
                if (ssitm.ArticleType == article || ssitm.ArticleType == PrimaryReferenceType.Empty)
                {
                    res.Add(ssitm);
                }
            }

            res.RaiseListChangedEvents = true;
            res.IsReadOnly = true;
            return res;
        }

        protected void DataPortal_Fetch(SizeSelectionListCriteria criteria)
        {
            // A read-only list rejects Add, so it is unlocked during loading. Change events are
            // off so no notification fires per row.
            this.IsReadOnly = false;
            this.RaiseListChangedEvents = false;

            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;

                    cmd.CommandText = @"
SELECT 
	[Size].[SizeId],
	[Size].[PrimaryReferenceTypeId],
	[SizeLanguage].[Value]
FROM 
	[Size] 
		INNER JOIN [SizeLanguage] 
			ON
				[Size].[SizeId] = [SizeLanguage].[SizeId]
WHERE
	[SizeLanguage].[Language] = @LanguageId";

                    // The query filters on the two-letter ISO code of the criteria's language.
                    cmd.Parameters.Add("@LanguageId", DevartSQLType.VarChar, 10).Value = criteria.LanguageId.Culture.TwoLetterISOLanguageName;


                    using (var dr = cmd.ExecuteSafeReader())
                    {
                        while (dr.Read())
                        {
                            // One item per returned row, in reader order.
                            this.Add(SizeSelectionItem.FetchItem(dr));
                        }
                    }
                }
            }

            this.RaiseListChangedEvents = true;
            this.IsReadOnly = true;
        }

        /// <summary>
        /// Linear search that returns the first item with the given id, or null if none matches.
        /// </summary>
        public SizeSelectionItem GetItem(long sizeId)
        {
            foreach (SizeSelectionItem item in this)
            {
                if (item.SizeId == sizeId)
                {
                    return item;
                }
            }

            return null;
        }
    }
}
