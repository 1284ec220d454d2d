// Replacement for CSLA written for this project: the managed-property store shared by the
// business, read-only, command, criteria and identity bases.
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Csla.Core
{
    /// <summary>Holds the values of an object's managed properties, keyed by property name.</summary>
    [Serializable]
    public class FieldDataManager
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>();
        private readonly ManagedObjectBase _owner;

        internal FieldDataManager(ManagedObjectBase owner)
        {
            _owner = owner;
        }

        public bool FieldExists(IPropertyInfo propertyInfo) => _values.ContainsKey(propertyInfo.Name);

        internal bool TryGetValue(IPropertyInfo propertyInfo, out object value) => _values.TryGetValue(propertyInfo.Name, out value);

        internal void SetValue(IPropertyInfo propertyInfo, object value) => _values[propertyInfo.Name] = value;

        internal Dictionary<string, object> Snapshot() => new Dictionary<string, object>(_values);

        internal void Restore(Dictionary<string, object> values)
        {
            _values.Clear();
            foreach (var pair in values)
                _values.Add(pair.Key, pair.Value);
        }

        /// <summary>Editable child objects and child lists held in the fields.</summary>
        internal IEnumerable<object> Children
        {
            get
            {
                foreach (var value in _values.Values)
                    if (value is IEditableBusinessObject || value is IEditableCollection)
                        yield return value;
            }
        }

        /// <summary>Saves every child through the child data portal, passing the parameters on.</summary>
        public void UpdateChildren(params object[] parameters)
        {
            foreach (var child in new List<object>(Children))
                DataPortal.UpdateChild(child, parameters);
        }
    }

    /// <summary>Base of every object with managed properties.</summary>
    [Serializable]
    public abstract class ManagedObjectBase
    {
        private FieldDataManager _fieldManager;

        protected FieldDataManager FieldManager => _fieldManager ?? (_fieldManager = new FieldDataManager(this));

        internal FieldDataManager Fields => FieldManager;

        /// <summary>
        /// The info is returned without being registered, so duplicate names are not caught, unlike
        /// CSLA, which registers it for the type and throws on a duplicate.
        /// </summary>
        protected static PropertyInfo<P> RegisterProperty<P>(Type objectType, PropertyInfo<P> info) => info;

        internal static PropertyInfo<P> CreateProperty<P>(LambdaExpression expression, string friendlyName, RelationshipTypes relationship) =>
            new PropertyInfo<P>(PropertyName(expression), friendlyName, relationship);

        internal static PropertyInfo<P> CreateProperty<P>(LambdaExpression expression, string friendlyName, P defaultValue) =>
            new PropertyInfo<P>(PropertyName(expression), friendlyName, defaultValue);

        private static string PropertyName(LambdaExpression expression)
        {
            var body = expression.Body;
            while (body is UnaryExpression unary)
                body = unary.Operand;
            if (body is MemberExpression member)
                return member.Member.Name;
            throw new ArgumentException("The expression must name a property: " + expression, nameof(expression));
        }

        protected virtual bool CanReadProperty(string propertyName) => true;

        protected bool CanReadProperty(IPropertyInfo propertyInfo) => CanReadProperty(propertyInfo.Name);

        /// <summary>
        /// GetProperty does not consult CanReadProperty here, so reads are never denied, whereas
        /// CSLA checks read authorization and gives the default value when reading is not allowed.
        /// </summary>
        protected P GetProperty<P>(PropertyInfo<P> propertyInfo) => ReadProperty(propertyInfo);

        protected object GetProperty(IPropertyInfo propertyInfo) => ReadProperty(propertyInfo);

        protected P GetPropertyConvert<F, P>(PropertyInfo<F> propertyInfo) => (P)Utilities.CoerceValue(typeof(P), ReadProperty(propertyInfo));

        protected P ReadProperty<P>(PropertyInfo<P> propertyInfo)
        {
            return FieldManager.TryGetValue(propertyInfo, out var value) ? (P)value : propertyInfo.DefaultValue;
        }

        protected object ReadProperty(IPropertyInfo propertyInfo)
        {
            return FieldManager.TryGetValue(propertyInfo, out var value) ? value : propertyInfo.DefaultValue;
        }

        internal object ReadValue(IPropertyInfo propertyInfo) => ReadProperty(propertyInfo);

        protected void LoadProperty<P>(PropertyInfo<P> propertyInfo, P newValue) => StoreValue(propertyInfo, newValue);

        protected void LoadProperty(IPropertyInfo propertyInfo, object newValue) => StoreValue(propertyInfo, Utilities.CoerceValue(propertyInfo.Type, newValue));

        protected void LoadPropertyConvert<P, F>(PropertyInfo<P> propertyInfo, F newValue) => StoreValue(propertyInfo, Utilities.CoerceValue(typeof(P), newValue));

        internal void StoreValue(IPropertyInfo propertyInfo, object newValue)
        {
            FieldManager.TryGetValue(propertyInfo, out var oldValue);
            FieldManager.SetValue(propertyInfo, newValue);
            if (!ReferenceEquals(oldValue, newValue))
                OnValueReplaced(oldValue, newValue);
        }

        /// <summary>Lets editable objects hook and unhook child objects stored in a field.</summary>
        internal virtual void OnValueReplaced(object oldValue, object newValue) { }
    }
}
