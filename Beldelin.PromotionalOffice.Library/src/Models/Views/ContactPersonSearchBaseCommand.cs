/*
 * Base for contact person search commands. It keeps the search argument given to its constructor
 * for derived commands to read, and exposes Result, which a derived command fills when it
 * executes.
 */
using Csla;
using System;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Logging;
using Beldelin.PromotionalOffice.Library.Models.Views;

using Beldelin.PromotionalOffice.Library.Models.Views.SearchArguments;

namespace Beldelin.PromotionalOffice.Library.Models.Views
{
    [Serializable]
    abstract internal class ContactPersonSearchBaseCommand : POCommandBase<ContactPersonSearchBaseCommand>
    {
        public ContactPersonOverviewList Result { get; protected set; }

        protected ContactPersonSearchBaseArgument SearchArgument { get; private set; }


        protected ContactPersonSearchBaseCommand(ContactPersonSearchBaseArgument searchArgument)
        {
            SearchArgument = searchArgument;
        }
    }
}
