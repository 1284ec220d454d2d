/*
 * Read-only projection of one article color/size link row, holding the color and size ids, each
 * side's language value and display text. The list factory creates each instance from the current
 * row of a data reader, and the private constructor copies every column into registered properties
 * in one pass, so the object never reads the reader again afterwards. ColorSize joins the two
 * display strings for binding, and GetIdValue gives the object a composite identity.
 */
using System;
using System.Text;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    using Csla;
    using Csla.Data;
    using Beldelin.PromotionalOffice.Common;

    /// <summary>
    /// Immutable once loaded: every property is read-only and is only set through LoadProperty
    /// during the fetch.
    /// </summary>
    [Serializable]
    public class ArticleColorSizeInfoItem : ReadOnlyBase<ArticleColorSizeInfoItem>
    {
        #region Field-declaration

        private static readonly PropertyInfo<long> LinkArticleColorSizeIdProperty = RegisterProperty<long>(p => p.LinkArticleColorSizeId);
        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        private static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty<long>(p => p.SizeId);
        private static readonly PropertyInfo<Language> ColorLanguageIdProperty = RegisterProperty<Language>(p => p.ColorLanguageId);
        private static readonly PropertyInfo<Language> SizeLanguageIdProperty = RegisterProperty<Language>(p => p.SizeLanguageId);
        private static readonly PropertyInfo<string> ColorLanguageProperty = RegisterProperty<string>(p => p.ColorLanguage);
        private static readonly PropertyInfo<string> SizeLanguageProperty = RegisterProperty<string>(p => p.SizeLanguage);

        #endregion

        #region Properties

        public long LinkArticleColorSizeId { get { return GetProperty(LinkArticleColorSizeIdProperty); } }
        public long ColorId { get { return GetProperty(ColorIdProperty); } }
        public long SizeId { get { return GetProperty(SizeIdProperty); } }
        public Language ColorLanguageId { get { return GetProperty(ColorLanguageIdProperty); } }
        public Language SizeLanguageId { get { return GetProperty(SizeLanguageIdProperty); } }
        public string ColorLanguage { get { return GetProperty(ColorLanguageProperty); } }
        public string SizeLanguage { get { return GetProperty(SizeLanguageProperty); } }
        /// <summary>
        /// Computed on every read rather than stored, e.g. color text "Red" and size text "XL" give
        /// "Red - XL".
        /// </summary>
        public string ColorSize { get { return string.Format("{0} - {1}", ColorLanguage, SizeLanguage); } }
        #endregion

        #region Factory Methods

        /// <summary>
        /// Identity combines the link id and the size id with a colon, so link 12 with size 3
        /// yields "12:3".
        /// </summary>
        protected override object GetIdValue()
        {
            return string.Format("{0}:{1}", LinkArticleColorSizeId, SizeId);
        }

        /// <summary>
        /// Expects the reader to already be positioned on a row; the caller drives Read() and this
        /// only consumes the current row.
        /// </summary>
        internal static ArticleColorSizeInfoItem GetArticleColorSizeInfoItem(SafeDataReader dr)
        {
            return new ArticleColorSizeInfoItem(dr);
        }

        #endregion

        #region Constructor

        private ArticleColorSizeInfoItem(SafeDataReader dr)
        {
            Fetch(dr);
        }

        #endregion

        #region Data Access

        private void Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        /// <summary>
        /// Column names must match the query's aliases exactly; a missing column fails here while
        /// the object is being built. The two language-id columns are read as strings and converted
        /// through Language.GetLanguage before being stored.
        /// </summary>
        private void FetchObject(SafeDataReader dr)
        {
            LoadProperty(LinkArticleColorSizeIdProperty, dr.GetInt64("LinkArticleColorSizeId"));
            LoadProperty(ColorIdProperty, dr.GetInt64("ColorId"));
            LoadProperty(SizeIdProperty, dr.GetInt64("SizeId"));
            LoadProperty(ColorLanguageIdProperty, Language.GetLanguage(dr.GetString("ColorLanguageId")));
            LoadProperty(SizeLanguageIdProperty, Language.GetLanguage(dr.GetString("SizeLanguageId")));
            LoadProperty(ColorLanguageProperty, dr.GetString("ColorLanguage"));
            LoadProperty(SizeLanguageProperty, dr.GetString("SizeLanguage"));
        }

        #endregion
    }
}
