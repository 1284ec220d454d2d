/*
 * Holds one size entry, made of an id, an article type and a text, read from a positioned data
 * reader. FetchItem builds it through a private constructor that calls Fetch, and SortText orders
 * entries of type Empty ahead of the type-specific ones.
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


    /// <summary>
    /// Size entry tied to an article type; entries of type Empty apply to every article type.
    /// </summary>
    [Serializable]
    public class SizeSelectionItem : ReadOnlyBase<SizeSelectionItem>
    {
        #region Properties

        public string Text { private set; get; }

        public PrimaryReferenceType ArticleType { get; private set; }

        public long SizeId { get; private set; }

        public string SortText
        {
            get
            {
                // The "a"/"b" prefix sorts entries of type Empty ahead of type-specific ones.
                return string.Format("{0}{1}", (ArticleType == PrimaryReferenceType.Empty ? "a" : "b"), Text);
            }
        }

        #endregion
        #region Construct

        /// <summary>
        /// Private, so FetchItem is the only way to create an item.
        /// </summary>
        private SizeSelectionItem( SafeDataReader reader ) { this.Fetch( reader ); }

        #endregion
        #region Datenladen

        /// <summary>
        /// Reads by position: 0 SizeId, 1 the article type value, 2 the text, so the query that
        /// feeds it must select the columns in that order.
        /// </summary>
        private void Fetch(SafeDataReader reader)
        {
            SizeId = reader.GetInt64(0);
            // An unboxing cast that succeeds only when the column's CLR type matches the enum's
            // underlying type.
            ArticleType = (PrimaryReferenceType)reader.GetValue(1);
            Text = reader.GetString(2);

            // Null or empty text becomes a placeholder so SortText and the display always have a
            // value.
            if (string.IsNullOrEmpty(Text))
            {
                Text = "MissingText";
            }
        }

        #endregion
        #region Fabrikmethoden

        public static SizeSelectionItem FetchItem( SafeDataReader reader )
        {
            return new SizeSelectionItem( reader );
        }


        #endregion
    }
}
