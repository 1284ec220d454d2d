/*
 * Loads colours with their text in one language and offers them as read-only items that hold an
 * id, an article type and a display text. GetList with no argument uses the current user's
 * language. On the logical client it caches a single list in static fields and reloads it when the
 * list is older than five minutes, was never loaded, or was loaded for a different language;
 * elsewhere it fetches on every call. LoadList sends the language in a criteria object to
 * DataPortal_Fetch, which joins Color with ColorLanguage and builds each item as a child object
 * through FetchItem and Child_Fetch. GetFilteredList and GetItem work on lists that have already
 * been loaded.
 */
namespace Beldelin.PromotionalOffice.Library.Models.SelectionLists
{
    using System;
    using System.Data;
    using Beldelin.PromotionalOffice.Common;
    using Beldelin.PromotionalOffice.Common.Security;
    using DataLayer;
    using Csla;
    using Csla.Data;
    using System.Linq;


    /// <summary>
    /// Colour entry tied to an article type; entries of type Empty apply to every article type.
    /// </summary>
    [Serializable]
    public class ColorSelectionItem : ReadOnlyBase<ColorSelectionItem>
    {
        #region Properties

        public string Text { private set; get; }

        public PrimaryReferenceType ArticleType { get; private set; }

        public long ColorId { get; private set; }

        public string SortText
        {
            get
            {
                // The "a"/"b" prefix sorts entries of type Empty ahead of type-specific ones, e.g.
                // "aBlack" before "aRed" before "bBlue".
                return string.Format( "{0}{1}", (ArticleType == PrimaryReferenceType.Empty ? "a" : "b"), Text );
            }
        }

        #endregion
        #region Construct

        /// <summary>
        /// Instances come only from DataPortal.FetchChild in FetchItem, which then runs Child_Fetch
        /// on the new object.
        /// </summary>
        private ColorSelectionItem() { }

        #endregion
        #region Datenladen

        /// <summary>
        /// The column indexes follow the SELECT in DataPortal_Fetch: 0 ColorId, 1
        /// PrimaryReferenceTypeId, 2 the ColorLanguage text.
        /// </summary>
        private void Child_Fetch( SafeDataReader reader )
        {
            this.ColorId = reader.GetInt64( 0 );
            // This is an unboxing cast, so it only succeeds when the column's CLR type matches the
            // enum's underlying type.
            this.ArticleType = (PrimaryReferenceType) reader.GetValue( 1 );
            this.Text = reader.GetString( 2 );

            // A null or empty text is replaced with a placeholder, so SortText and the display
            // never receive an empty name.
            if (string.IsNullOrEmpty(Text))
            {
                Text = "MissingText";
            }
        }

        #endregion
        #region Fabrikmethoden

        public static ColorSelectionItem FetchItem( SafeDataReader reader )
        {
            return DataPortal.FetchChild<ColorSelectionItem>( reader );
        }


        #endregion
    }

    /// <summary>
    /// Colour list in one language; the static cache holds one list and the language it was
    /// loaded for.
    /// </summary>
    [Serializable]
    public class ColorSelectionList : ReadOnlyListBase<ColorSelectionList, ColorSelectionItem>
    {
        private static ColorSelectionList _cachedList = null;

        /// <summary>
        /// Casts the current user's two-letter ISO language name to Language and uses that as the
        /// key for the cache.
        /// </summary>
        public static ColorSelectionList GetList() { return GetList( (Language) PromotionalOfficePrincipalBase.User.Language.Culture.TwoLetterISOLanguageName ); }

        public static ColorSelectionList GetList( Language languageId )
        {
            if ( Csla.ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client )
            {
                // There are three reasons to reload: the list is more than five minutes old, no
                // list exists yet, or the cached language differs. A cached "de" list asked for
                // "en" is replaced, so requests that alternate between languages reload every
                // time.
                if ( _cachedListUpdateTime.AddMinutes( 5 ) < DateTime.Now || _cachedList == null
                    || _cachedListLanguage != languageId.Culture.TwoLetterISOLanguageName )
                {
                    _cachedList = LoadList( languageId );
                    _cachedListUpdateTime = DateTime.Now;
                    _cachedListLanguage = languageId.Culture.TwoLetterISOLanguageName;
                }
                return _cachedList;
            }
            return LoadList( languageId );
        }
        
        private static DateTime _cachedListUpdateTime = DateTime.MinValue;
        /// <summary>
        /// Null until the first load, so the language check fails and forces that first load.
        /// </summary>
        private static string _cachedListLanguage;

        

        private static ColorSelectionList LoadList( Language languageId )
        {
            try
            {
                // The criteria object carries the language through the data portal to
                // DataPortal_Fetch.
                return DataPortal.Fetch<ColorSelectionList>( new ColorSelectionListCriteria(languageId) );
            }
            catch ( DataPortalException ex )
            {
                throw ex.BusinessException;
            }
        }

        /// <summary>
        /// Returns entries for the given article type plus those of type Empty; it filters the list
        /// from GetList, not this instance.
        /// </summary>
        public ColorSelectionList GetFilteredList( PrimaryReferenceType article )
        {
            // The result is a new list that is opened for writing and kept quiet while filling,
            // then locked again, in the same way as DataPortal_Fetch.
            var result = new ColorSelectionList();
            result.IsReadOnly = false;
            result.RaiseListChangedEvents = false;

            var list = GetList();

            foreach ( var item in list )
            {
                if ( item.ArticleType == article
                    || item.ArticleType == PrimaryReferenceType.Empty )
                {
                    // Adds the same item objects that the cached list holds, not copies, and keeps
                    // their source order.
                    result.Add( item );
                }
            }

            result.RaiseListChangedEvents = true;
            result.IsReadOnly = true;

            return result;
        }

        #region Datenladen

        /// <summary>
        /// Serializable so it can travel with the fetch request through the data portal.
        /// </summary>
        [Serializable]
        protected class ColorSelectionListCriteria
        {
            public Language LanguageId { set; get; }

            public ColorSelectionListCriteria( Language languageId )
            {
                this.LanguageId = languageId;
            }
        }

        protected void DataPortal_Fetch( ColorSelectionListCriteria criteria )
        {
            IsReadOnly = false;
            RaiseListChangedEvents = false;

            using ( var cm = Database.GetConnectionManager() )
            {
                using ( var cmd = cm.Connection.CreateCommand() )
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText =
                        @"
SELECT 
	[Color].[ColorId],
	[Color].[PrimaryReferenceTypeId],
	[ColorLanguage].[Value]
FROM 
	[Color] 
		INNER JOIN [ColorLanguage] 
			ON
				[Color].[ColorId] = [ColorLanguage].[ColorId]
WHERE
	[ColorLanguage].[Language] = @LanguageId";
                    // Binds the two-letter language name to @LanguageId, which filters
                    // ColorLanguage rows; colours with no row in that language are dropped by the
                    // inner join.
                    cmd.Parameters.Add( "@LanguageId", Devart.Data.SqlServer.SqlType.VarChar, 15 ).Value = criteria.LanguageId.Culture.TwoLetterISOLanguageName;

                    using ( SafeDataReader rdr = cmd.ExecuteSafeReader() )
                    {
                        while ( rdr.Read() )
                        {
                            Add( ColorSelectionItem.FetchItem( rdr ) );
                        }
                    }
                }
            }
            RaiseListChangedEvents = true;
            IsReadOnly = true;
        }

        #endregion

        /// <summary>
        /// A linear search over this list that returns the first item with a matching id, or null
        /// if none matches.
        /// </summary>
        public ColorSelectionItem GetItem( long colorId )
        {
            foreach (var item in this)
            {
                if (item.ColorId == colorId)
                    return item;
            }
            return null;
        }
    }
}
