/*
 * Holds a set of CSLA business rules that validate properties of business objects: value ranges,
 * dates, quantities, required selections and uniqueness. Most rule constructors list the property
 * they read in InputProperties, so the engine supplies its value in context.InputPropertyValues
 * when Execute runs. A failed check adds an error result to the rule context. Most message texts
 * come by key from the translator module, which is fetched from an application-level context; a
 * few rules add literal text. The PO-prefixed classes extend CSLA's regex and length rules and
 * translate the property's friendly name before formatting the message.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Drawing;
using System.Data;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

using Csla;
using Csla.Core;
using Csla.Rules.CommonRules;
using Csla.Rules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Module.Translator;
using Beldelin.PromotionalOffice.Library.Models.SettingsManagement;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.Models.Common;

namespace Beldelin.PromotionalOffice.Library.BusinessRules {
    public static class CommonRule
    {
        /// <summary>
        /// Each member name has two uses in DuplicateShowValueRule: its ToString text goes to the
        /// duplicate checker, and the same text plus "Id" names a property read from the target.
        /// For example, PaymentMode leads to a property named "PaymentModeId".
        /// </summary>
        public enum ShowTable
        {
            DispatchType,
            PaymentMode,
            DeliveryTerm,
            ArticleGroup
        }

        /// <summary>
        /// Checks that a string property is not already in use in the table chosen by ShowTable,
        /// but only when the "DisallowDuplicateShowValues" setting in the "DefaultValues" section
        /// is on.
        /// </summary>
        public class DuplicateShowValueRule : BusinessRule
        {
            /// <summary>
            /// Chooses the table name passed to the checker and the prefix of the id property read
            /// from the target.
            /// </summary>
            private readonly ShowTable _showTable;

            public DuplicateShowValueRule(IPropertyInfo primaryProperty, ShowTable showTable)
                : base(primaryProperty)
            {
                _showTable = showTable;
                // Registering the primary property here is what puts its value into
                // context.InputPropertyValues, which Execute reads by indexer.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context)
            {
                // The setting is read on every execution, so changing it takes effect the next
                // time the rule runs, without re-creating the rule.
                bool disallowDuplicateValues = POSettings.GetSettingObject(false).GetSettingBool("DefaultValues", "DisallowDuplicateShowValues");
                if (!disallowDuplicateValues)
                    return;

                DuplicateShowValueChecker duplicateChecker = new DuplicateShowValueChecker(_showTable.ToString());
                var testValue = (string)context.InputPropertyValues[PrimaryProperty];
                // Reads the target's own id by reflection through a property named after the enum
                // member. The value must unbox as a long. A target of type ShowTable.DeliveryTerm
                // must expose DeliveryTermId, or the call fails.
                var currentId = (long)Csla.Utilities.CallByName(context.Target, _showTable + "Id", Csla.CallType.Get);
                // Both the tested text and the target's id go to the checker; the rule itself does
                // no comparison.
                var isDuplicate = duplicateChecker.IsDuplicate(testValue, currentId);

                if (isDuplicate)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var message = languageService.GetLanguageString("DuplicateValuesNotAllowed");
                    context.AddErrorResult(PrimaryProperty, message);
                }
            }
        }

        /// <summary>
        /// Requires a Language value with a non-empty name. A null object fails, and so does an
        /// object whose LanguageName is exactly the empty string.
        /// </summary>
        public class LanguageRequiredRule : BusinessRule
        {
            public LanguageRequiredRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                // The cast means the property must hold a Common.Language or null; any other type
                // throws before validation.
                var language = (Common.Language)context.InputPropertyValues[PrimaryProperty];
                var valid = language != null && language.LanguageName != "";

                if (!valid)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("RequiredLanguageNotSet");
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
            }

        }

        /// <summary>
        /// Marks a child object whose Parent can be scanned for siblings. DuplicateCheckRule only
        /// acts when this Parent is also an IList.
        /// </summary>
        public interface IDuplicateCheckable
        {
            IParent Parent { get; }
        }

        /// <summary>
        /// Enforces case-insensitive uniqueness of a property among the items of the target's
        /// parent list. It reads the values by reflection, using the CSLA property's Name.
        /// </summary>
        public class DuplicateCheckRule : BusinessRule
        {
            public DuplicateCheckRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var targetProperty = context.Target.GetType().GetProperty(PrimaryProperty.Name);
                // Leaves silently if the target type has no public CLR property with the CSLA
                // property's name.
                if (targetProperty == null) return;

                var target = context.Target as IDuplicateCheckable;
                // Targets that don't implement IDuplicateCheckable are never checked.
                if (target == null) return;

                var collection = target.Parent as IList;
                if (collection != null) {
                    // Every item in the list is compared, including the target itself, which the
                    // ReferenceEquals test below excludes.
                    foreach (var source in collection) {
                        var sourceProperty = source.GetType().GetProperty(PrimaryProperty.Name);

                        // Values are compared as upper-invariant strings, so "abc" and "ABC" count
                        // as equal. Each item's property is looked up by the same name on that
                        // item's own type.
                        var targetValue = targetProperty.GetValue(target, null).ToString().ToUpperInvariant();
                        var sourceValue = sourceProperty.GetValue(source, null).ToString().ToUpperInvariant();

                        // One error result is added for each matching sibling. Two other items
                        // equal to the target give two identical results.
                        if (targetValue == sourceValue && !ReferenceEquals(source, target)) {
                            // This message is built from the friendly name with fixed English
                            // text, not through the translator.
                            var baseMessage = string.Format("{0} must be unique.", PrimaryProperty.FriendlyName);
                            context.AddErrorResult(PrimaryProperty, baseMessage);
                        }
                    }
                }
            }

        }
     

        /// <summary>
        /// Rejects a set PODate whose year lies outside 1753 through 9999. Empty dates pass.
        /// </summary>
        public class ValidDateTime : BusinessRule
        {
            public ValidDateTime(IPropertyInfo primaryProperty)
                 : base(primaryProperty)
            {
                InputProperties = new List<IPropertyInfo> { primaryProperty };
            }
            protected override void Execute(RuleContext context)
            {

                PODate dt = (PODate)context.InputPropertyValues[PrimaryProperty];
                // An empty PODate skips the range test, so it is never reported by this rule.
                if (!dt.IsEmpty)
                {
                    // Both bounds are inclusive. A year of 1753 passes, and 1752 adds the
                    // "InvalidDateValue" message.
                    if (dt.Date.Year < 1753 || dt.Date.Year > 9999)
                    {
                        var languageService = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                        var baseMessage = languageService.GetLanguageString("InvalidDateValue");
                        context.AddErrorResult(PrimaryProperty, baseMessage);

                    }

                }
            }
            
        }

        /// <summary>
        /// Requires a Quantity whose Amount is strictly greater than zero. A null quantity and an
        /// amount of 0 both fail with the same "RequiredQuantityNotSet" message.
        /// </summary>
        public class PositiveQuantityRequiredRule : BusinessRule
        {
            public PositiveQuantityRequiredRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var quantity = (Quantity)context.InputPropertyValues[PrimaryProperty];
                var valid = quantity != null && quantity.Amount > 0;

                if (!valid)
                {
                    var languageService = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("RequiredQuantityNotSet");
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
            }

        }

        /// <summary>
        /// Allows zero but rejects a missing or negative quantity, each with its own message key.
        /// </summary>
        public class NonNegativeQuantityRequiredRule : BusinessRule
        {
            public NonNegativeQuantityRequiredRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var quantity = (Quantity)context.InputPropertyValues[PrimaryProperty];
                // Null is tested first, so Amount is read only when a quantity exists.
                if(quantity == null)
                {
                    var languageService = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("RequiredQuantityNotSet");
                    context.AddErrorResult(PrimaryProperty, baseMessage);

                }else if (quantity.Amount < 0)
                {
                    var languageService = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("QuantityCanNotBeNegative");
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
            }

        }

        /// <summary>
        /// Compares two Quantity properties and reports on the smaller one when the other compares
        /// below it. The error attaches to the smaller property, and its text comes from a
        /// caller-chosen translation key.
        /// </summary>
        public class QuantitySmalerThanRule : BusinessRule
        {
            /// <summary>
            /// The property expected to hold the larger quantity. It is read as a second input but
            /// gets no error result of its own.
            /// </summary>
            private readonly IPropertyInfo _greaterProperty;
            /// <summary>
            /// The translation key for the failure message, given by the rule's caller.
            /// </summary>
            private readonly string _messageTag;

            public QuantitySmalerThanRule(IPropertyInfo smalerProperty, IPropertyInfo greaterProperty, string messageTag) : base(smalerProperty) {
                _greaterProperty = greaterProperty;
                _messageTag = messageTag;
                // Both properties are inputs, so their values arrive together in
                // InputPropertyValues.
                InputProperties = new List<IPropertyInfo> { PrimaryProperty, _greaterProperty };
            }

            protected override void Execute(RuleContext context) {
                var smallerValueQuantity = (Quantity)context.InputPropertyValues[PrimaryProperty];
                var greaterValueQuantity = (Quantity)context.InputPropertyValues[_greaterProperty];

                // The decision rests on Quantity's own < operator. The error appears only when
                // that operator reports the greater property below the smaller one.
                if (greaterValueQuantity < smallerValueQuantity)
                {
                    var languageService = DefaultApplicationContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString(_messageTag);
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
            }

        }

        

        /// <summary>
        /// Rejects a boxed long or int equal to zero, with a caller-supplied translation key.
        /// Values of any other type pass untouched.
        /// </summary>
        public class NotZeroRule : BusinessRule
        {
            /// <summary>
            /// The translation key for the error text. It defaults to null when the constructor's
            /// optional argument is omitted.
            /// </summary>
            private readonly string _translationKey;

            public NotZeroRule(IPropertyInfo primaryProperty, string translationKey = null) : base(primaryProperty) {
                _translationKey = translationKey;
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var value = context.InputPropertyValues[PrimaryProperty];

                // The as test yields a value only when the box holds exactly a long. A boxed int 0
                // gives null here, so the lifted comparison is false and this branch is skipped.
                if ((value as long?) == 0 && (value as long?).HasValue)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString(_translationKey);
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
                // This branch handles a boxed int. A stored int 0 adds one error, and a stored
                // long 0 is caught only by the branch above.
                if ((value as int?) == 0 && (value as int?).HasValue)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString(_translationKey);
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
            }

        }

        /// <summary>
        /// Rejects Guid.Empty for a Guid property, with a caller-supplied translation key.
        /// </summary>
        public class NotEmptyGuidRule : BusinessRule
        {
            /// <summary>
            /// The translation key for the error text. It is null when the constructor argument is
            /// omitted.
            /// </summary>
            private readonly string _translationKey;

            public NotEmptyGuidRule(IPropertyInfo primaryProperty, string translationKey = null) : base(primaryProperty) {
                _translationKey = translationKey;
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                // The direct unbox means the property must hold a Guid value; a null or another
                // type throws here.
                var value = (Guid)context.InputPropertyValues[PrimaryProperty];

                if (value == Guid.Empty)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString(_translationKey);
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }

            }

        }

        /// <summary>
        /// Requires a boxed long or int to be greater than zero and reports a failure with the
        /// "PleaseSelect" key. Other value types and null pass.
        /// </summary>
        public class PositiveNumberRule : BusinessRule
        {
            public PositiveNumberRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var value = context.InputPropertyValues[PrimaryProperty];

                // A null result from the as test makes the lifted <= false, so only an actual long
                // of 0 or less, such as -5, fails.
                if ((value as long?) <= 0 && (value as long?).HasValue)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("PleaseSelect");
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
                // This branch covers ints the same way. A boxed int -5 skips the long branch and
                // fails here.
                if ((value as int?) <= 0 && (value as int?).HasValue)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("PleaseSelect");
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }
            }
        }

        /// <summary>
        /// Requires a date to fall on day 1 of its month and accepts DateTime, SmartDate or PODate
        /// values.
        /// </summary>
        public class FirstDayOfMonthRule : BusinessRule
        {
            public FirstDayOfMonthRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var value = context.InputPropertyValues[PrimaryProperty];

                // Type tests pick the branch. All three date kinds compare their calendar day with
                // 1.
                if (value is DateTime)
                {
                    var date = (DateTime)value;
                    if (date.Day != 1)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = languageService.GetLanguageString("MustBeTheFirstDayOfTheMonth");
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
                else if (value is SmartDate)
                {
                    var date = (SmartDate)value;
                    // The day is taken from the SmartDate's Date, so an empty SmartDate is judged
                    // by whatever date that property returns.
                    if (date.Date.Day != 1)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = languageService.GetLanguageString("MustBeTheFirstDayOfTheMonth");
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
                else if (value is PODate)
                {
                    var date = (PODate)value;
                    if (date.Date.Day != 1)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = languageService.GetLanguageString("MustBeTheFirstDayOfTheMonth");
                        context.AddErrorResult(PrimaryProperty, message);

                    }
                }
                else
                {
                    // Any other type, including null, fails. This branch adds the key text itself
                    // as the message, with no translator lookup.
                    context.AddErrorResult(PrimaryProperty, "ValueNotAValidDate");
                }
            }
        }

        /// <summary>
        /// Requires a date to be the last day of its month, for DateTime, SmartDate or PODate
        /// values.
        /// </summary>
        public class LastDayOfMonthRule : BusinessRule
        {
            public LastDayOfMonthRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var value = context.InputPropertyValues[PrimaryProperty];

                if (value is DateTime)
                {
                    var date = (DateTime)value;
                    // A date is the last of its month exactly when the next day is day 1. For
                    // example, 28 Feb 2023 gives 1 Mar and passes, while 28 Feb 2024 gives 29 Feb
                    // and fails.
                    if (date.AddDays(1).Day != 1)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = languageService.GetLanguageString("MustBeTheLastDayOfTheMonth");
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
                else if (value is SmartDate)
                {
                    var date = (SmartDate)value;
                    // An empty SmartDate ends the rule with no result. The DateTime and PODate
                    // branches have no such early exit.
                    if (date.IsEmpty) return;
                    if (date.Date.AddDays(1).Day != 1)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = languageService.GetLanguageString("MustBeTheLastDayOfTheMonth");
                        context.AddErrorResult(PrimaryProperty, message);
                    }
                }
                else if (value is PODate)
                {
                    var date = (PODate)value;
                    if (date.Date.AddDays(1).Day != 1)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var message = languageService.GetLanguageString("MustBeTheLastDayOfTheMonth");
                        context.AddErrorResult(PrimaryProperty, message);

                    }
                }
                else
                {
                    // Values of any other type, including null, get the untranslated key text as
                    // their message.
                    context.AddErrorResult(PrimaryProperty, "ValueNotAValidDate");
                }
            }
        }

        /// <summary>
        /// Requires an agent id to exist as a key in the user collection.
        /// </summary>
        public class ValidAgentRule : BusinessRule
        {
            public ValidAgentRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                // The value must unbox as a long, so the property has to hold a long id.
                var agentId = (long)context.InputPropertyValues[PrimaryProperty];
                // The user list is fetched on each execution with the argument true. An id missing
                // from its keys adds a fixed English message.
                if(!UserCollection.GetList(true).ContainsKey(agentId))
                    context.AddErrorResult(PrimaryProperty, "User not found.");

            }

        }

        /// <summary>
        /// Requires image data to be present: a null array and an array of length zero both fail.
        /// </summary>
        public class ValidPictureRule : BusinessRule
        {
            public ValidPictureRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                // The cast accepts null, which the test below treats as missing data.
                var value = (byte[])context.InputPropertyValues[PrimaryProperty];
                if (value == null || value.Length == 0)
                {
                    context.AddErrorResult(PrimaryProperty, "No Image.");
                }

            }

        }

        /// <summary>
        /// Requires an event date type other than the enum's Empty member.
        /// </summary>
        public class EventDateTypeNotEmptyRule : BusinessRule
        {
            public EventDateTypeNotEmptyRule(IPropertyInfo primaryProperty) : base(primaryProperty) {
                InputProperties = new List<IPropertyInfo> { PrimaryProperty };
            }

            protected override void Execute(RuleContext context) {
                var value = (EventDateTypeEnum)context.InputPropertyValues[PrimaryProperty];
                // Empty is the enum's "not chosen" member and is the only value rejected.
                if (value == EventDateTypeEnum.Empty)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    var baseMessage = languageService.GetLanguageString("NoEventDateTypeSelected");
                    context.AddErrorResult(PrimaryProperty, baseMessage);
                }

            }

        }

        /// <summary>
        /// Adds no result of its own. Its only effect is the set of input properties it registers
        /// for the primary property with the rules engine.
        /// </summary>
        public class NotifyChangedWhenInputChanged : BusinessRule
        {
            public NotifyChangedWhenInputChanged(IPropertyInfo primaryProperty, params IPropertyInfo[] inputProperties)
                : base(primaryProperty) {
                // Keeps any list the base constructor may already have set and creates one only
                // when none exists. The caller's properties are then appended to it.
                InputProperties = InputProperties ?? new List<IPropertyInfo>();
                InputProperties.AddRange(inputProperties);

            }

            /// <summary>
            /// Left empty on purpose in the sense that running the rule never changes the object's
            /// broken-rule state.
            /// </summary>
            protected override void Execute(RuleContext context) {
            }

        }

      


        /// <summary>
        /// Extends CSLA's RegExMatch so that the failure message is formatted with the translated
        /// friendly name of the property instead of the raw one.
        /// </summary>
        public class PORegExMatch : RegExMatch
        {
            /// <summary>
            /// Create an instance of the rule.
            /// </summary>
            /// <param name="primaryProperty">
            /// Property primaryProperty.
            /// </param>
            /// <param name="expression">
            /// Regex expression to match.
            /// </param>
            public PORegExMatch(IPropertyInfo primaryProperty, string expression) : base(primaryProperty, expression) {
            }

            /// <summary>
            /// Create an instance of the rule.
            /// </summary>
            /// <param name="primaryProperty">
            /// Property primaryProperty.
            /// </param>
            /// <param name="expression">
            /// Regex expression to match.
            /// </param>
            /// <param name="message">
            /// Message to display (if format string, will be passed primary property descriptions as parameter)
            /// </param>
            public PORegExMatch(IPropertyInfo primaryProperty, string expression, string message) : base(primaryProperty, expression, message) {
            }

            /// <summary>
            /// Create an instance of the rule.
            /// </summary>
            /// <param name="primaryProperty">
            /// Property primaryProperty.
            /// </param>
            /// <param name="expression">
            /// Regex expression to match.
            /// </param>
            /// <param name="messageDelegate">
            /// Returns the message to display. This should not be the result of calling a resourced string,
            /// use RuleManager.GetRuleDescription to pass an anonymous delegate that will defer the
            /// resource lookup until validation is actually executed
            /// </param>
            public PORegExMatch(IPropertyInfo primaryProperty, string expression, Func<string> messageDelegate) : base(primaryProperty, expression, messageDelegate) {
            }

            /// <summary>
            /// Executes a regular expression test against the property value.
            /// </summary>
            /// <param name="context">The rule execution context.</param>
            protected override void Execute(RuleContext context) {
                // The value is read from the inputs that the base rule registered for the primary
                // property.
                object value = context.InputPropertyValues[PrimaryProperty];
                bool isMatch;

                // A new Regex is built from Expression on each execution.
                Regex regEx = new Regex(Expression);

                // With ConvertToEmptyString, a null value becomes "" and is tested against the
                // pattern. A pattern such as "^.+$" then fails for it.
                if (value == null && NullOption == NullResultOptions.ConvertToEmptyString)
                    value = string.Empty;
                if (value == null)
                {
                    // Other null options decide without the pattern: PassRule lets null pass, and
                    // any other option counts as a failure.
                    isMatch = NullOption == NullResultOptions.PassRule;
                }
                else
                    isMatch = regEx.IsMatch(value.ToString());

                if (!isMatch)
                {
                    var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                    // The friendly name is used as a translation key, and the translated text
                    // fills placeholder {0} in the base message.
                    var translatedPropertyName = languageService.GetLanguageString(PrimaryProperty.FriendlyName);
                    var message = string.Format(GetMessage(), translatedPropertyName);
                    // The result is added directly with the rule's own name and Severity, so a
                    // non-error severity set on the rule is kept.
                    context.Results.Add(new RuleResult(RuleName, PrimaryProperty, message) { Severity = Severity });
                }
            }
        }

        /// <summary>
        /// Extends CSLA's MinLength to format its message with the translated property name,
        /// keeping the base constructors unchanged.
        /// </summary>
        public class POMinLength : MinLength
        {
            public POMinLength(IPropertyInfo primaryProperty, int min) : base(primaryProperty, min) {
            }

            public POMinLength(IPropertyInfo primaryProperty, int min, string message) : base(primaryProperty, min, message) {
            }

            public POMinLength(IPropertyInfo primaryProperty, int min, Func<string> messageDelegate) : base(primaryProperty, min, messageDelegate) {
            }

            /// <summary>
            /// Length is measured on the value's ToString text. A null value is never reported.
            /// </summary>
            protected override void Execute(RuleContext context) {
                object value = context.InputPropertyValues[PrimaryProperty];
                if (value != null)
                {
                    int actualLen = value.ToString().Length;

                    // if too short, flag the error
                    if (actualLen < Min)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var translatedPropertyName = languageService.GetLanguageString(PrimaryProperty.FriendlyName);
                        // The translated name fills {0} and the minimum fills {1}. With Min 3, the
                        // text "ab" has length 2 and fails, while "abc" passes.
                        string s = string.Format(GetMessage(), translatedPropertyName, Min);
                        context.Results.Add(new RuleResult(RuleName, PrimaryProperty, s) { Severity = Severity });
                    }
                }
            }
        }

        /// <summary>
        /// Extends CSLA's MaxLength in the same way, with the translated property name placed in
        /// the message.
        /// </summary>
        public class POMaxLength : MaxLength
        {

            public POMaxLength(IPropertyInfo primaryProperty, int max) : base(primaryProperty, max) {
            }

            public POMaxLength(IPropertyInfo primaryProperty, int max, string message) : base(primaryProperty, max, message) {
            }

            public POMaxLength(IPropertyInfo primaryProperty, int max, Func<string> messageDelegate) : base(primaryProperty, max, messageDelegate) {
            }

            /// <summary>
            /// Null values pass. Other values are measured by the length of their ToString text.
            /// </summary>
            protected override void Execute(RuleContext context) {
                object value = context.InputPropertyValues[PrimaryProperty];
                if (value != null)
                {
                    int actualLen = value.ToString().Length;

                    // if too long, flag the error
                    if (actualLen > Max)
                    {
                        var languageService = DefaultBusinessRulesContext.Current.GetService<ITranslatorModule>();
                        var translatedPropertyName = languageService.GetLanguageString(PrimaryProperty.FriendlyName);
                        // Placeholder {0} gets the translated friendly name and {1} gets Max. The
                        // result keeps the rule's Severity, as in POMinLength.
                        string s = string.Format(GetMessage(), translatedPropertyName, Max);
                        context.Results.Add(new RuleResult(RuleName, PrimaryProperty, s) { Severity = Severity });
                    }
                }
            }
        }
    }
}
