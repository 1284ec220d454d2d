/*
 * Abstract base for production search arguments. It adds a free info text and an info argument to
 * the search string and paging inherited from SearchArgument.
 */
using System;

using Beldelin.PromotionalOffice.Library.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments
{
    [Serializable]
    public abstract class ProductionSearchBaseArgument : SearchArgument
    {
        private string infoText = string.Empty;
        private string infoArgument = string.Empty;

        /// <summary>
        /// This starts with an empty search string. ProductionSearchIndentArgument relies on this
        /// form.
        /// </summary>
        protected ProductionSearchBaseArgument()
            : base(string.Empty)
        {
        }

        protected ProductionSearchBaseArgument(string searchstring) : base(searchstring)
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
    }
}
