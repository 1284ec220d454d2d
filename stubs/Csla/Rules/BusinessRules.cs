// Replacement for CSLA written for this project: business rules, their context and results,
// broken-rule tracking and rule execution per object.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Csla.Core;

namespace Csla.Rules
{
    public enum RuleSeverity
    {
        Error,
        Warning,
        Information,
        Success
    }

    /// <summary>A rule checked against a business object, usually for one primary property.</summary>
    public abstract class BusinessRule
    {
        protected BusinessRule() : this(null) { }

        protected BusinessRule(IPropertyInfo primaryProperty)
        {
            PrimaryProperty = primaryProperty;
            InputProperties = new List<IPropertyInfo>();
            AffectedProperties = new List<IPropertyInfo>();
        }

        public IPropertyInfo PrimaryProperty { get; set; }

        /// <summary>Properties whose values the rule reads from RuleContext.InputPropertyValues.</summary>
        public List<IPropertyInfo> InputProperties { get; set; }

        /// <summary>Properties whose rules run again after this rule ran.</summary>
        public List<IPropertyInfo> AffectedProperties { get; }

        public int Priority { get; set; }

        public string RuleName => "rule://" + GetType().FullName + "/" + (PrimaryProperty?.Name ?? "(object)");

        internal string Key { get; set; }

        protected virtual void Execute(RuleContext context) { }

        /// <summary>Stores a managed property value of the target directly, without rules or events.</summary>
        protected void LoadProperty(object obj, IPropertyInfo propertyInfo, object newValue) =>
            ((ManagedObjectBase)obj).StoreValue(propertyInfo, Utilities.CoerceValue(propertyInfo.Type, newValue));

        internal void Run(RuleContext context) => Execute(context);
    }

    /// <summary>What a rule sees while it runs, and where it reports its results.</summary>
    public class RuleContext
    {
        internal RuleContext(BusinessRule rule, object target, Dictionary<IPropertyInfo, object> inputPropertyValues)
        {
            Rule = rule;
            Target = target;
            InputPropertyValues = inputPropertyValues;
        }

        public BusinessRule Rule { get; }

        public object Target { get; }

        public Dictionary<IPropertyInfo, object> InputPropertyValues { get; }

        public List<RuleResult> Results { get; } = new List<RuleResult>();

        public void AddErrorResult(string description) => AddErrorResult(Rule.PrimaryProperty, description);

        public void AddErrorResult(IPropertyInfo property, string description) => Results.Add(new RuleResult(Rule.RuleName, property, description));

        public void AddWarningResult(string description) => AddWarningResult(Rule.PrimaryProperty, description);

        public void AddWarningResult(IPropertyInfo property, string description) =>
            Results.Add(new RuleResult(Rule.RuleName, property, description) { Severity = RuleSeverity.Warning });
    }

    public class RuleResult
    {
        public RuleResult(string ruleName, IPropertyInfo property, string description)
        {
            RuleName = ruleName;
            PrimaryProperty = property;
            Description = description;
        }

        public string RuleName { get; }
        public IPropertyInfo PrimaryProperty { get; }
        public string Description { get; }
        public RuleSeverity Severity { get; set; } = RuleSeverity.Error;
    }

    [Serializable]
    public class BrokenRule
    {
        internal BrokenRule(RuleResult result, string ruleKey)
        {
            RuleName = result.RuleName;
            Description = result.Description;
            Property = result.PrimaryProperty?.Name;
            Severity = result.Severity;
            RuleKey = ruleKey;
        }

        public string RuleName { get; }
        public string Description { get; }
        public string Property { get; }
        public RuleSeverity Severity { get; }
        internal string RuleKey { get; }

        public override string ToString() => Description;
    }

    [Serializable]
    public class BrokenRulesCollection : List<BrokenRule>
    {
        public int ErrorCount => this.Count(r => r.Severity == RuleSeverity.Error);

        /// <summary>The descriptions of the broken error rules, one a line.</summary>
        public override string ToString() =>
            string.Join(Environment.NewLine, this.Where(r => r.Severity == RuleSeverity.Error).Select(r => r.Description));
    }

    /// <summary>Thrown when an invalid object is saved.</summary>
    [Serializable]
    public class ValidationException : Exception
    {
        public ValidationException(string message) : base(message) { }

        protected ValidationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context) { }
    }

    /// <summary>The rules of one business object: the rule list is shared per type, the broken rules are its own.</summary>
    [Serializable]
    public class BusinessRules
    {
        private sealed class TypeRules
        {
            public readonly List<BusinessRule> Rules = new List<BusinessRule>();
            public bool Initialized;
        }

        private static readonly ConcurrentDictionary<Type, TypeRules> RulesByType = new ConcurrentDictionary<Type, TypeRules>();

        private readonly BusinessBase _target;
        private readonly BrokenRulesCollection _brokenRules = new BrokenRulesCollection();

        internal BusinessRules(BusinessBase target)
        {
            _target = target;
        }

        private TypeRules Shared => RulesByType.GetOrAdd(_target.GetType(), t => new TypeRules());

        /// <summary>The type's rules; the first object of a type adds them through AddBusinessRules.</summary>
        private List<BusinessRule> Rules
        {
            get
            {
                var shared = Shared;
                if (!shared.Initialized)
                {
                    lock (shared)
                    {
                        if (!shared.Initialized)
                        {
                            shared.Initialized = true;
                            _target.InitializeBusinessRules();
                        }
                    }
                }
                return shared.Rules;
            }
        }

        public void AddRule(BusinessRule rule)
        {
            var rules = Shared.Rules;
            rule.Key = rule.RuleName + "#" + rules.Count;
            rules.Add(rule);
        }

        /// <summary>Runs every rule of the object and returns the names of the properties checked.</summary>
        public List<string> CheckRules()
        {
            var names = new List<string>();
            foreach (var rule in Rules.OrderBy(r => r.Priority).ToList())
            {
                Run(rule);
                if (rule.PrimaryProperty != null && !names.Contains(rule.PrimaryProperty.Name))
                    names.Add(rule.PrimaryProperty.Name);
            }
            return names;
        }

        /// <summary>
        /// Runs the rules of a property, then once the rules of the properties that depend on it:
        /// the affected properties of its rules and the primary properties of rules that read it.
        /// Returns the names of all properties checked.
        /// </summary>
        public List<string> CheckRules(IPropertyInfo property)
        {
            var names = new List<string> { property.Name };
            var rules = Rules;
            foreach (var rule in RulesFor(rules, property.Name))
            {
                Run(rule);
                foreach (var affected in rule.AffectedProperties)
                    if (!names.Contains(affected.Name))
                        names.Add(affected.Name);
            }
            foreach (var rule in rules)
                if (rule.PrimaryProperty != null && !names.Contains(rule.PrimaryProperty.Name) &&
                    rule.InputProperties != null && rule.InputProperties.Any(p => p != null && p.Name == property.Name))
                    names.Add(rule.PrimaryProperty.Name);
            foreach (var name in names.Skip(1).ToList())
                foreach (var rule in RulesFor(rules, name))
                    Run(rule);
            return names;
        }

        private static List<BusinessRule> RulesFor(List<BusinessRule> rules, string propertyName) =>
            rules.Where(r => r.PrimaryProperty != null && r.PrimaryProperty.Name == propertyName).OrderBy(r => r.Priority).ToList();

        private void Run(BusinessRule rule)
        {
            var input = new Dictionary<IPropertyInfo, object>();
            if (rule.PrimaryProperty != null)
                input[rule.PrimaryProperty] = _target.ReadValue(rule.PrimaryProperty);
            if (rule.InputProperties != null)
                foreach (var property in rule.InputProperties)
                    if (property != null)
                        input[property] = _target.ReadValue(property);
            var context = new RuleContext(rule, _target, input);
            try
            {
                rule.Run(context);
            }
            catch (Exception ex)
            {
                // A failing rule counts as broken, with the exception's message.
                context.Results.Clear();
                context.AddErrorResult(rule.RuleName + ": " + ex.Message);
            }
            _brokenRules.RemoveAll(b => b.RuleKey == rule.Key);
            foreach (var result in context.Results)
                if (result.Severity != RuleSeverity.Success)
                    _brokenRules.Add(new BrokenRule(result, rule.Key));
        }

        public BrokenRulesCollection GetBrokenRules() => _brokenRules;

        internal bool IsValid => _brokenRules.All(r => r.Severity != RuleSeverity.Error);
    }
}
