// Replacement for CSLA written for this project: the common rules the business objects add.
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using Csla.Core;

namespace Csla.Rules
{
    /// <summary>A rule with a severity and a message that may come from a delegate.</summary>
    public abstract class CommonBusinessRule : BusinessRule
    {
        protected CommonBusinessRule(IPropertyInfo primaryProperty) : base(primaryProperty)
        {
            if (primaryProperty != null)
                InputProperties.Add(primaryProperty);
        }

        public RuleSeverity Severity { get; set; } = RuleSeverity.Error;

        public string MessageText { get; set; }

        public Func<string> MessageDelegate { get; set; }

        /// <summary>The message format; {0} is the property's friendly name.</summary>
        protected virtual string GetMessage() => MessageDelegate?.Invoke() ?? MessageText ?? DefaultMessage;

        protected abstract string DefaultMessage { get; }

        protected void AddResult(RuleContext context, params object[] values)
        {
            var args = new object[values.Length + 1];
            args[0] = PrimaryProperty.FriendlyName;
            values.CopyTo(args, 1);
            context.Results.Add(new RuleResult(RuleName, PrimaryProperty, string.Format(GetMessage(), args)) { Severity = Severity });
        }
    }
}

namespace Csla.Rules.CommonRules
{
    /// <summary>Re-runs the rules of the dependent properties when the primary property changes.</summary>
    public class Dependency : BusinessRule
    {
        public Dependency(IPropertyInfo primaryProperty, params IPropertyInfo[] dependencyProperties) : base(primaryProperty)
        {
            AffectedProperties.AddRange(dependencyProperties);
        }
    }

    /// <summary>The value must be set: not null and, as text, not blank.</summary>
    public class Required : CommonBusinessRule
    {
        public Required(IPropertyInfo primaryProperty) : base(primaryProperty) { }

        public Required(IPropertyInfo primaryProperty, string message) : base(primaryProperty) => MessageText = message;

        public Required(IPropertyInfo primaryProperty, Func<string> messageDelegate) : base(primaryProperty) => MessageDelegate = messageDelegate;

        protected override string DefaultMessage => "{0} required";

        protected override void Execute(RuleContext context)
        {
            var value = context.InputPropertyValues[PrimaryProperty];
            if (value == null || string.IsNullOrWhiteSpace(value.ToString()))
                AddResult(context);
        }
    }

    public class MaxLength : CommonBusinessRule
    {
        public MaxLength(IPropertyInfo primaryProperty, int max) : base(primaryProperty) => Max = max;

        public MaxLength(IPropertyInfo primaryProperty, int max, string message) : this(primaryProperty, max) => MessageText = message;

        public MaxLength(IPropertyInfo primaryProperty, int max, Func<string> messageDelegate) : this(primaryProperty, max) => MessageDelegate = messageDelegate;

        public int Max { get; }

        protected override string DefaultMessage => "{0} can not exceed {1} characters";

        protected override void Execute(RuleContext context)
        {
            var value = context.InputPropertyValues[PrimaryProperty];
            if (value != null && value.ToString().Length > Max)
                AddResult(context, Max);
        }
    }

    public class MinLength : CommonBusinessRule
    {
        public MinLength(IPropertyInfo primaryProperty, int min) : base(primaryProperty) => Min = min;

        public MinLength(IPropertyInfo primaryProperty, int min, string message) : this(primaryProperty, min) => MessageText = message;

        public MinLength(IPropertyInfo primaryProperty, int min, Func<string> messageDelegate) : this(primaryProperty, min) => MessageDelegate = messageDelegate;

        public int Min { get; }

        protected override string DefaultMessage => "{0} must be at least {1} characters";

        protected override void Execute(RuleContext context)
        {
            var value = context.InputPropertyValues[PrimaryProperty];
            // A null value counts as empty text here, so it breaks the rule whenever Min is above
            // zero; CSLA's MinLength lets a null value pass.
            if ((value?.ToString() ?? string.Empty).Length < Min)
                AddResult(context, Min);
        }
    }

    public class MinValue<T> : CommonBusinessRule where T : IComparable
    {
        public MinValue(IPropertyInfo primaryProperty, T min) : base(primaryProperty) => Min = min;

        public MinValue(IPropertyInfo primaryProperty, T min, string message) : this(primaryProperty, min) => MessageText = message;

        public MinValue(IPropertyInfo primaryProperty, T min, Func<string> messageDelegate) : this(primaryProperty, min) => MessageDelegate = messageDelegate;

        public T Min { get; }

        protected override string DefaultMessage => "{0} can not be less than {1}";

        protected override void Execute(RuleContext context)
        {
            var value = context.InputPropertyValues[PrimaryProperty];
            if (value != null && ((T)Utilities.CoerceValue(typeof(T), value)).CompareTo(Min) < 0)
                AddResult(context, Min);
        }
    }

    public class MaxValue<T> : CommonBusinessRule where T : IComparable
    {
        public MaxValue(IPropertyInfo primaryProperty, T max) : base(primaryProperty) => Max = max;

        public MaxValue(IPropertyInfo primaryProperty, T max, string message) : this(primaryProperty, max) => MessageText = message;

        public MaxValue(IPropertyInfo primaryProperty, T max, Func<string> messageDelegate) : this(primaryProperty, max) => MessageDelegate = messageDelegate;

        public T Max { get; }

        protected override string DefaultMessage => "{0} can not exceed {1}";

        protected override void Execute(RuleContext context)
        {
            var value = context.InputPropertyValues[PrimaryProperty];
            if (value != null && ((T)Utilities.CoerceValue(typeof(T), value)).CompareTo(Max) > 0)
                AddResult(context, Max);
        }
    }

    public class RegExMatch : CommonBusinessRule
    {
        public enum NullResultOptions
        {
            FailRule,
            PassRule,
            ConvertToEmptyString
        }

        public RegExMatch(IPropertyInfo primaryProperty, string expression) : base(primaryProperty) => Expression = expression;

        public RegExMatch(IPropertyInfo primaryProperty, string expression, string message) : this(primaryProperty, expression) => MessageText = message;

        public RegExMatch(IPropertyInfo primaryProperty, string expression, Func<string> messageDelegate) : this(primaryProperty, expression) => MessageDelegate = messageDelegate;

        public string Expression { get; }

        public NullResultOptions NullOption { get; set; } = NullResultOptions.ConvertToEmptyString;

        protected override string DefaultMessage => "{0} does not match regular expression";

        protected override void Execute(RuleContext context)
        {
            var value = context.InputPropertyValues[PrimaryProperty];
            if (value == null && NullOption == NullResultOptions.ConvertToEmptyString)
                value = string.Empty;
            var isMatch = value == null ? NullOption == NullResultOptions.PassRule : Regex.IsMatch(value.ToString(), Expression);
            if (!isMatch)
                AddResult(context);
        }
    }
}
