/*
 * Flags UsedSellingPrice with a translated error when it is larger than UsedSellingPriceMaximum.
 * Both values are read through their public getters, so for a storno invoice the rule compares the
 * negated amounts.
 */
using System.Collections.Generic;

using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.Models.AdvancedInvoice
{
        public partial class LinkInvoiceAdvancedInvoice : POChildBase<LinkInvoiceAdvancedInvoice>
        {
            private class CheckAmountRule : Csla.Rules.BusinessRule
            {
                public CheckAmountRule(Csla.Core.IPropertyInfo primaryProperty)
                    : base(primaryProperty)
                {
                    InputProperties = new List<Csla.Core.IPropertyInfo> { PrimaryProperty };
                }
                protected override void Execute(Csla.Rules.RuleContext context)
                {
                    var target = context.Target as LinkInvoiceAdvancedInvoice;

                    // When the rule runs against any other object type it returns with no result,
                    // so the property counts as valid.
                    if (target == null)
                    {
                        return;
                    }

                    // Equal amounts pass; only a strictly larger used amount gives the error, e.g.
                    // 120 against a maximum of 100.
                    if (target.UsedSellingPrice > target.UsedSellingPriceMaximum)
                    {
                        var translator = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        string error = translator.GetLanguageString("CantUseMoreThanUnused");
                        context.AddErrorResult(PrimaryProperty, error);
                    }
                }
            }
        }
}
