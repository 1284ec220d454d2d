/*
 * Defines the supplier search arguments. The abstract base adds info text, an info argument and a
 * list of filter option labels to SearchArgument. The dialog argument holds one
 * SupplierSearchDialogFilter. Either of its constructors fills FilterOptions with the translated
 * name of each enum member in Enum.GetValues order, so that a display can list the choices.
 */
using System;
using System.Collections.Generic;

using Beldelin.PromotionalOffice.Library.Models.Views;
using Beldelin.PromotionalOffice.Library.SearchArguments;
using Beldelin.PromotionalOffice.Library.Translation;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public abstract class SupplierSearchBaseArgument : SearchArgument
    {
        private string infoText = string.Empty;
        private string infoArgument = string.Empty;
        private List<string> filterOptions = new List<string>();

        /// <summary>
        /// This passes an empty search string to SearchArgument.
        /// </summary>
        protected SupplierSearchBaseArgument() : base(string.Empty)
        {
        }

        protected SupplierSearchBaseArgument(string searchstring) : base(searchstring)
        {
        }

        public string InfoText
        {
            get { return infoText; }
            set { infoText = value; }
        }

        public string InfoArgument
        {
            get { return infoArgument; }
            set { infoArgument = value; }
        }

        /// <summary>
        /// Assigning a new list replaces the one the constructors filled, and null is accepted.
        /// </summary>
        public List<string> FilterOptions
        {
            get { return filterOptions; }
            set { filterOptions = value; }
        }
    }

    [Serializable]
    public class SupplierSearchDialogArgument : SupplierSearchBaseArgument
    {
        private readonly SupplierSearchDialogFilter filter;

        public SupplierSearchDialogFilter Filter => filter;

        /// <summary>
        /// The filter is taken directly from the caller. The loop only produces the display labels.
        /// </summary>
        public SupplierSearchDialogArgument(string searchstring, SupplierSearchDialogFilter filter) 
            : base(searchstring)
        {
            this.filter = filter;

            var values = Enum.GetValues(typeof(SupplierSearchDialogFilter));

            foreach (object value in values)
            {
                FilterOptions.Add(TranslatorClass.GetLanguageString(value.ToString()));
            }
        }

        /// <summary>
        /// This finds the filter by comparing each member's translated name with translatedFilter.
        /// With no match, filter keeps its default, the 0 value. With duplicate translations, the
        /// last matching member in Enum.GetValues order is kept.
        /// </summary>
        public SupplierSearchDialogArgument(string searchstring, string translatedFilter) : base(searchstring)
        {
            var values = Enum.GetValues(typeof(SupplierSearchDialogFilter));

            foreach (object value in values)
            {
                string translatedName = TranslatorClass.GetLanguageString(value.ToString());
                FilterOptions.Add(translatedName);
                if (translatedName == translatedFilter)
                {
                    filter = (SupplierSearchDialogFilter)value;
                }
            }
        }
    }
}
