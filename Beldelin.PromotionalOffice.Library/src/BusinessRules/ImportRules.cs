using System;
using System.Collections.Generic;
using Csla.Core;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Common.ModuleContracts.Import;
using Beldelin.PromotionalOffice.Library.Import;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Module.Translator;

namespace Beldelin.PromotionalOffice.Library.BusinessRules {
    /// <summary>
    /// Stellt Businessrules für das Importieren bereit
    /// </summary>
    public static class ImportRules {

        /// <summary>
        /// Diese Klasse prüft, ob externe Ids eines Datensatzes bereits an einem anderen Datensatz existieren.
        /// (kein DB-Check, ist vom Zielobjekt abhängig)
        /// </summary>
        public class ImportValuesAreUniqueRule : BusinessRule {

            /// <summary>
            /// The whole ImportInformation value is the only input, so the rule re-runs whenever
            /// that property changes.
            /// </summary>
            public ImportValuesAreUniqueRule(IPropertyInfo primaryProperty)
                : base(primaryProperty) {
                    InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Looks up which record of the target's own type already owns this extern ID in the
            /// same import source. A record owning its own ID is not a duplicate.
            /// </summary>
            protected override void Execute(RuleContext context) {
                var importInformation = (ImportInformation)context.InputPropertyValues[PrimaryProperty];
                // Keine Prüfung, wenn keine Importquelle gesetzt ist.
                if (importInformation.ImportSourceId == 0||importInformation.ExternId==string.Empty)
                    return; //Wenn keine ImportsourceId gesetzt wurde.
                // A result of -1 means no record uses this extern ID yet. Any other value is the
                // ID of the owning record.
                long externId;
                long curObjectId;
                // Liste von Imports abhängig vom Datentyp suchen
                var importSource = new ImportSourceProvider().GetImportSource(importInformation.ImportSourceId);
                // Only suppliers, articles and customers are supported. Any other target type
                // throws, so a new importable type needs its own branch here.
                if (context.Target is Supplier) {
                    externId = Supplier.GetSupplierByImportData(importSource,importInformation.ExternId);
                    curObjectId = ((Supplier)context.Target).SupplierId;
                }
                else if (context.Target is Article) {
                    externId = Article.GetArticleId(importSource,importInformation.ExternId);
                    curObjectId = ((Article)context.Target).ArticleId;
                }
                else if (context.Target is Customer) {
                    externId = Customer.GetCustomerByImportData(importSource,importInformation.ExternId);
                    curObjectId = ((Customer)context.Target).CustomerId;
                }
                else
                    throw new InvalidOperationException();
                // Prüfung der IDs
                if (externId != -1 && curObjectId != externId) {
                    // Raised only when another record already holds the ID, e.g. this supplier has
                    // ID 5 and the lookup returns 8.
                    var message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("DuplicateExternalId");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Fehler muss angezeigt werden wenn sich die einzelnen werte nicht zusammen passem  datasourceid nicht 0 und externe id leer  /anders herum
        /// </summary>
        public class CheckImportValuesRule : BusinessRule {

            /// <summary>
            /// The rule reads only the primary ImportInformation property.
            /// </summary>
            public CheckImportValuesRule(IPropertyInfo primaryProperty)
                : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            /// <summary>
            /// Import source and extern ID must be set together. One without the other adds exactly
            /// one of the two errors below.
            /// </summary>
            protected override void Execute(RuleContext context) {
                var importInformation = (ImportInformation)context.InputPropertyValues[PrimaryProperty];
                // imports sind 0 und textfeld leer oder umgekehrt hinterlegen geht nicht! imports müssen also 1:1 vorhanden sein
                if (importInformation.ImportSourceId != 0 && string.IsNullOrEmpty(importInformation.ExternId)) {
                    var message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("ExternIdNotSpecifiedOnImportedSet");
                    context.AddErrorResult(PrimaryProperty, message);
                }
                // A null extern ID counts as empty here, just as in the check above.
                if (importInformation.ImportSourceId == 0 && !string.IsNullOrEmpty(importInformation.ExternId)) {
                    var message = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>().GetLanguageString("SpecifiedExternalIdWithoutSettinImportSource");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

    }
}
