using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Word;

namespace ZenteVel
{
    internal static class DocumentExtensions
    {
        /// <summary>
        /// Sets the custom document property named after the field, creating it as a text property
        /// when the document has none of that name yet.
        /// </summary>
        public static void SetCustomDocumentProperty(this Document document, FieldTypes field, string value)
        {
            var properties = (DocumentProperties)document.CustomDocumentProperties;
            string name = field.ToString();
            try
            {
                // The lookup by name throws when the property does not exist.
                properties[name].Value = value;
            }
            catch (ArgumentException)
            {
                properties.Add(name, false, MsoDocProperties.msoPropertyTypeString, value, null);
            }
        }
    }
}
