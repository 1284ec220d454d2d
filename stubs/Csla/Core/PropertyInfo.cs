// Replacement for CSLA written for this project: property metadata of managed properties.
using System;
using Csla.Core;

namespace Csla.Core
{
    /// <summary>Describes a managed property.</summary>
    public interface IPropertyInfo
    {
        string Name { get; }
        string FriendlyName { get; }
        Type Type { get; }
        object DefaultValue { get; }
        RelationshipTypes RelationshipType { get; }
    }
}

namespace Csla
{
    /// <summary>How a managed property relates to its owner.</summary>
    [Flags]
    public enum RelationshipTypes
    {
        None = 0,
        Child = 1,
        LazyLoad = 2,
        PrivateField = 4
    }

    /// <summary>A managed property of type T; the value lives in the owner's field manager.</summary>
    [Serializable]
    public class PropertyInfo<T> : IPropertyInfo
    {
        private readonly string _friendlyName;
        private readonly T _defaultValue;

        public PropertyInfo(string name) : this(name, null) { }

        public PropertyInfo(string name, string friendlyName) : this(name, friendlyName, RelationshipTypes.None) { }

        public PropertyInfo(string name, string friendlyName, RelationshipTypes relationship)
        {
            Name = name;
            _friendlyName = friendlyName;
            RelationshipType = relationship;
            // Unset text properties read as an empty string rather than null.
            if (typeof(T) == typeof(string))
                _defaultValue = (T)(object)string.Empty;
        }

        public PropertyInfo(string name, string friendlyName, T defaultValue) : this(name, friendlyName)
        {
            _defaultValue = defaultValue;
        }

        public string Name { get; }

        public string FriendlyName => string.IsNullOrEmpty(_friendlyName) ? Name : _friendlyName;

        public Type Type => typeof(T);

        public T DefaultValue => _defaultValue;

        object IPropertyInfo.DefaultValue => _defaultValue;

        public RelationshipTypes RelationshipType { get; }

        public override string ToString() => Name;
    }
}

namespace Csla
{
    /// <summary>Names a method for authorization checks.</summary>
    public class MethodInfo
    {
        public MethodInfo(string name) => Name = name;

        public string Name { get; }
    }
}
