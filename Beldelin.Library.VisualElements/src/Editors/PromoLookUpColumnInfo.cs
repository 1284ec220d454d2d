/*
 * Column description for the custom lookup editor that adds no behaviour of its own: every
 * constructor forwards to the matching LookUpColumnInfo constructor. The attached type converter
 * lets the form designer recreate columns as this type, and the copy constructor is how
 * PromoLookUpColumnInfoCollection turns any inserted column into this type.
 */
using System;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using System.ComponentModel.Design.Serialization;
using System.ComponentModel;
using Beldelin.PromotionalOffice.Library.Translation;
using Beldelin.Library.VisualElements.Editors.TypeConverters;
using DevExpress.Data;

namespace Beldelin.Library.VisualElements.Editors
{
    /// <summary>
    /// The converter looks these constructors up by exact parameter list (none; string; string,
    /// string, int; and the seven- and eight-argument forms), so changing those signatures makes it
    /// fall back to the base conversion.
    /// </summary>
    [TypeConverter(typeof(PromoLookUpColumnInfoTypeConverter))]
    public class PromoLookUpColumnInfo : LookUpColumnInfo
    {
        public PromoLookUpColumnInfo(String fieldName, String caption, Int32 width, FormatType formatType, String formatString, Boolean visible, HorzAlignment alignment, ColumnSortOrder sortOrder)
            : base(fieldName, caption, width, formatType, formatString, visible, alignment, sortOrder)
        {

        }

        public PromoLookUpColumnInfo(String fieldName, String caption, Int32 width, FormatType formatType, String formatString, Boolean visible, HorzAlignment alignment)
            : base(fieldName, caption, width, formatType, formatString, visible, alignment)
        {
        }

        public PromoLookUpColumnInfo(String fieldName, String caption, Int32 width)
            : base(fieldName, caption, width)
        {
        }

        public PromoLookUpColumnInfo(String fieldName, Int32 width, String caption)
            : base(fieldName, width, caption)
        {
        }

        public PromoLookUpColumnInfo(String fieldName, Int32 width)
            : base(fieldName, width)
        {
        }

        public PromoLookUpColumnInfo(String fieldName)
            : base(fieldName)
        {
        }

        public PromoLookUpColumnInfo()
            : base()
        {
        }

        /// <summary>
        /// Copies all eight settable values from the given column; a null argument throws before
        /// the chained call runs.
        /// </summary>
        public PromoLookUpColumnInfo(LookUpColumnInfo newValue)
            : this(
                          newValue.FieldName,
                          newValue.Caption,
                          newValue.Width,
                          newValue.FormatType,
                          newValue.FormatString,
                          newValue.Visible,
                          newValue.Alignment,
                          newValue.SortOrder)
        {
        }

    }
}
