/*
 * Copies the Show and Description values of an ILocalizedItem onto its text entries for the
 * company's default language whenever the rule runs for its primary property. Targets that do not
 * implement ILocalizedItem are left untouched.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using Csla.Core;
using Csla.Rules;

using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;

namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    public class LocalizationRules
    {
       
        public class CopyDataToDefaultLanguageRule : BusinessRule
        {
            public CopyDataToDefaultLanguageRule(IPropertyInfo primaryProperty) : base(primaryProperty)
            {
                // Declaring the primary property as input makes its value available to the rule
                // context.
                this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };

            }



            protected override void Execute(RuleContext context)
            {
                var target = context.Target as ILocalizedItem;
                if (target == null)
                {
                    return;   
                }
                // The default language is read from settings on every run, from the
                // "DefaultValues" section under "DefaultCompanyLanguage".
                Language defaultLanguage = Beldelin.PromotionalOffice.Library.Models.SettingsManagement.POSettings.GetSettingObject().GetLanugage("DefaultValues", "DefaultCompanyLanguage");
                // Matching uses Equals; with no match nothing changes, and with several matches
                // each one is updated.
                var defalt = target.Texts.Where(c => c.Language.Equals(defaultLanguage));
               
                foreach (var def in defalt)
                {
                    if(def!= null)
                    {
                        def.Show = target.Show;
                        def.Description = target.Description;
                    }
                }
            }
        }
    
    }

    }
