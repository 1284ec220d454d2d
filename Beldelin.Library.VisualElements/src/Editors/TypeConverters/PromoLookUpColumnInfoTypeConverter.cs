/*
 * Type converter that lets the form designer serialize a lookup column as a constructor call on
 * PromoLookUpColumnInfo. It records in a bit mask which properties differ from their defaults,
 * picks a shorter constructor for a few exact masks, and otherwise uses the eight-argument one.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Reflection;
using DevExpress.XtraEditors.Controls;
using DevExpress.Utils;
using Beldelin.Library.VisualElements.Editors;

namespace Beldelin.Library.VisualElements.Editors.TypeConverters
{
    public class PromoLookUpColumnInfoTypeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            // InstanceDescriptor is what designer code generation asks for when writing a
            // new-expression for the object.
            if (destinationType == typeof(InstanceDescriptor))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override Object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
            Object value, Type destinationType)
        {
            if (destinationType == null)
                throw new ArgumentNullException("destinationType");
            if (destinationType == typeof(InstanceDescriptor))
            {
                // Any value that is not a LookUpColumnInfo, including null, throws.
                if (!(value is LookUpColumnInfo))
                    throw new ArgumentException();
                LookUpColumnInfo columnInfo = value as LookUpColumnInfo;
                ConstructorInfo constructor;
                // Bits: field name 1, caption 2, width other than 20 is 4, format type 8, format
                // string 16, hidden 32, alignment 64, sort order 128. A null string differs from
                // String.Empty and so sets its bit.
                int propertyMask = 0;
                if (columnInfo.FieldName != String.Empty)
                    propertyMask |= 1;
                if (columnInfo.Caption != String.Empty)
                    propertyMask |= 2;
                if (columnInfo.Width != 20)
                    propertyMask |= 4;
                if (columnInfo.FormatType != FormatType.None)
                    propertyMask |= 8;
                if (columnInfo.FormatString != String.Empty)
                    propertyMask |= 16;
                if (!columnInfo.Visible)
                    propertyMask |= 32;
                if (columnInfo.Alignment != HorzAlignment.Default)
                    propertyMask |= 64;
                if (columnInfo.SortOrder != DevExpress.Data.ColumnSortOrder.None)
                    propertyMask |= 128;
                object[] parameters;
                // Only masks 0, 1, 7 and 71 have a shorter constructor. A column with field,
                // caption and width 100 gives 1+2+4 = 7 and the three-argument form; field and
                // caption at width 20 give 3, which falls to the eight-argument default.
                switch (propertyMask)
                {
                    case 0:
                        constructor = typeof(PromoLookUpColumnInfo).GetConstructor(new Type[0]);
                        // Null parameters suit the parameterless constructor.
                        parameters = null;
                        break;
                    case 1:
                        constructor = typeof(PromoLookUpColumnInfo).GetConstructor(new Type[] { typeof(string) });
                        parameters = new object[] { columnInfo.FieldName };
                        break;
                    case 7:
                        constructor = typeof(PromoLookUpColumnInfo).GetConstructor(new Type[] { typeof(string), typeof(string), typeof(int) });
                        parameters = new object[] { columnInfo.FieldName, columnInfo.Caption, columnInfo.Width };
                        break;
                    // 71 is 1+2+4+64, meaning field, caption, width and alignment are set; the
                    // seven-argument form also passes the default format type, format string and
                    // visibility.
                    case 71:
                        constructor = typeof(PromoLookUpColumnInfo).GetConstructor(new Type[] { typeof(string), typeof(string), typeof(int), typeof(FormatType), typeof(string), typeof(bool), typeof(HorzAlignment) });
                        parameters = new object[] { columnInfo.FieldName, columnInfo.Caption, columnInfo.Width, columnInfo.FormatType, columnInfo.FormatString, columnInfo.Visible, columnInfo.Alignment };
                        break;
                    default:
                        constructor = typeof(PromoLookUpColumnInfo).GetConstructor(new Type[] { typeof(string), typeof(string), typeof(int), typeof(FormatType), typeof(string), typeof(bool), typeof(HorzAlignment), typeof(DevExpress.Data.ColumnSortOrder) });
                        parameters = new object[] { columnInfo.FieldName, columnInfo.Caption, columnInfo.Width, columnInfo.FormatType, columnInfo.FormatString, columnInfo.Visible, columnInfo.Alignment, columnInfo.SortOrder };
                        break;
                }
                // If reflection finds no matching constructor, conversion goes to the base
                // converter instead.
                if (constructor != null)
                    return new InstanceDescriptor(constructor, parameters);
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
