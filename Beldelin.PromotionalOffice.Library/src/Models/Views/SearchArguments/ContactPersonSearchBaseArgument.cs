/*
 * Defines the search arguments for contact person lists. The abstract base adds info text, an info
 * argument and a list of filter option labels to the search string and paging from SearchArgument.
 * The dashboard argument holds one ContactPersonSearchDashboardFilter value. Both of its
 * constructors fill FilterOptions with the translated name of every enum member, in Enum.GetValues
 * order, so that a display can offer them.
 */
using System;
using System.Collections.Generic;

using Beldelin.PromotionalOffice.Library.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public abstract class ContactPersonSearchBaseArgument : SearchArgument
    {
        private string infoText = string.Empty;
        private string infoArgument = string.Empty;
        private List<string> filterOptions = new List<string>();

        /// <summary>
        /// The parameterless form passes an empty search string up to SearchArgument.
        /// </summary>
        protected ContactPersonSearchBaseArgument() : base(string.Empty)
        {
        }

        protected ContactPersonSearchBaseArgument(string searchstring) : base(searchstring)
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
        /// The setter replaces the whole list, including with null. Subclass constructors add to
        /// whatever list is present at that moment.
        /// </summary>
        public List<string> FilterOptions
        {
            get { return filterOptions; }
            set { filterOptions = value; }
        }
    }

    [Serializable]
    public class ContactPersonSearchDashboardArgument : ContactPersonSearchBaseArgument
    {
        private readonly ContactPersonSearchDashboardFilter filter;

        public ContactPersonSearchDashboardFilter Filter => filter;

        /// <summary>
        /// The given filter is stored as it is. The loop only builds the display labels and does
        /// not affect the choice of filter.
        /// </summary>
        public ContactPersonSearchDashboardArgument(string searchstring, ContactPersonSearchDashboardFilter filter)
            : base(searchstring)
        {
            this.filter = filter;

            var values = Enum.GetValues(typeof(ContactPersonSearchDashboardFilter));

            foreach (object value in values)
            {
                FilterOptions.Add(Translation.TranslatorClass.GetLanguageString(value.ToString()));
            }
        }

        /// <summary>
        /// This is the reverse lookup from a display label to an enum value, and it compares each
        /// member's translated name to translatedFilter. If nothing matches, filter stays at
        /// default, which is the member with value 0 or an unnamed 0. If two members translate to
        /// the same text, the later one in Enum.GetValues order wins.
        /// </summary>
        public ContactPersonSearchDashboardArgument(string searchstring, string translatedFilter) : base(searchstring)
        {
            var values = Enum.GetValues(typeof(ContactPersonSearchDashboardFilter));

            foreach (object value in values)
            {
                string translatedName = Translation.TranslatorClass.GetLanguageString(value.ToString());
                FilterOptions.Add(translatedName);
                if (translatedName == translatedFilter)
                {
                    filter = (ContactPersonSearchDashboardFilter)value;
                }
            }
        }
    }
}
