/*
 * Serves the add-in's texts from a fixed in-memory table rather than from compiled resource sets.
 * The static ResourceManager is a StringResourceManager whose GetString override looks the name up
 * in its dictionary. The named properties call the one-argument GetString, which hands on to the
 * virtual two-argument one with a null culture and so reaches that override.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Resources;

namespace ZenteVel.Properties
{
    /// <summary>
    /// The add-in's strings: its messages and the captions of the ribbon's field list, keyed by
    /// the names the module looks up.
    /// </summary>
    internal class Resources
    {
        /// <summary>
        /// Static and readonly, so one instance is created with the class and shared by every
        /// lookup.
        /// </summary>
        private static readonly ResourceManager resourceManager = new StringResourceManager();

        internal static ResourceManager ResourceManager
        {
            get { return resourceManager; }
        }

        internal static string SaveToPromotionalOffice
        {
            get { return ResourceManager.GetString("SaveToPromotionalOffice"); }
        }

        internal static string DocumentSaved
        {
            get { return ResourceManager.GetString("DocumentSaved"); }
        }

        /// <summary>
        /// Answers from the strings below; a name without a string gives null.
        /// </summary>
        private class StringResourceManager : ResourceManager
        {
            /// <summary>
            /// Keys are the names callers ask for. The field captions are keyed by the FieldTypes
            /// member names, so "PostAddress_City" gives "Postal address: city". Lookups use the
            /// default ordinal, case-sensitive comparer. A duplicate key here would make the
            /// initializer throw on first use of the class.
            /// </summary>
            private static readonly Dictionary<string, string> strings = new Dictionary<string, string>
            {
                { "SaveToPromotionalOffice", "Save the document to the program's file store?" },
                { "DocumentSaved", "The document has been saved to the file store." },
                { "SelectItem", "Select a field" },
                { "Id", "Number" },
                { "CompanyName", "Company name" },
                { "CompanyNameAffix", "Company name affix" },
                { "ContactPerson_Salutation", "Contact person: salutation" },
                { "ContactPerson_FirstName", "Contact person: first name" },
                { "ContactPerson_LastName", "Contact person: last name" },
                { "PostAddress_Street", "Postal address: street" },
                { "PostAddress_Line1", "Postal address: line 1" },
                { "PostAddress_Line2", "Postal address: line 2" },
                { "PostAddress_Line3", "Postal address: line 3" },
                { "PostAddress_PostCode", "Postal address: post code" },
                { "PostAddress_City", "Postal address: city" },
                { "PostAddress_Country", "Postal address: country" },
                { "DeliverAddress_Street", "Delivery address: street" },
                { "DeliverAddress_Line1", "Delivery address: line 1" },
                { "DeliverAddress_Line2", "Delivery address: line 2" },
                { "DeliverAddress_Line3", "Delivery address: line 3" },
                { "DeliverAddress_PostCode", "Delivery address: post code" },
                { "DeliverAddress_City", "Delivery address: city" },
                { "DeliverAddress_Country", "Delivery address: country" },
                { "Address_Salutation", "Address salutation" },
                { "PhoneNumber", "Phone number" },
                { "FaxNumber", "Fax number" },
                { "EMailAddress", "E-mail address" },
                { "Homepage", "Homepage" }
            };

            /// <summary>
            /// The culture is ignored, so every culture gets the same English text.
            /// </summary>
            public override string GetString(string name, CultureInfo culture)
            {
                string value;
                // An unknown name gives null rather than an exception. A null name makes
                // TryGetValue throw ArgumentNullException.
                return strings.TryGetValue(name, out value) ? value : null;
            }
        }
    }
}
