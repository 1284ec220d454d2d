/*
 * Base for production search commands. It keeps the search argument given to its constructor for
 * derived commands, and exposes Result, which a derived command fills when it executes.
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
    abstract internal class ProductionSearchBaseCommand : POCommandBase<ProductionSearchBaseCommand>
    {
        public ProductionOverviewList Result { get; protected set; }

        protected ProductionSearchBaseArgument SearchArgument { get; private set; }


        protected ProductionSearchBaseCommand(ProductionSearchBaseArgument searchArgument)
        {
            SearchArgument = searchArgument;
        }
    }
}
