// Replacement for CSLA written for this project: read-only objects, commands and criteria with
// managed properties.
using System;
using System.Linq.Expressions;
using Csla.Core;

namespace Csla
{
    /// <summary>Read-only business object of type T.</summary>
    [Serializable]
    public abstract class ReadOnlyBase<T> : ManagedObjectBase
    {
        /// <summary>
        /// Hands the given info back without registering it, unlike CSLA, which adds it to the
        /// type's list of registered properties. The PropertyInfo overloads in CommandBase and
        /// CriteriaBase below do the same.
        /// </summary>
        protected static PropertyInfo<P> RegisterProperty<P>(PropertyInfo<P> info) => info;

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression, string friendlyName) => CreateProperty<P>(expression, friendlyName, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression, string friendlyName) => CreateProperty<P>(expression, friendlyName, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression, string friendlyName, P defaultValue) =>
            CreateProperty(expression, friendlyName, defaultValue);

        protected virtual object GetIdValue() => null;
    }

    /// <summary>Command object of type T, run on the data portal by DataPortal_Execute.</summary>
    [Serializable]
    public abstract class CommandBase<T> : ManagedObjectBase, ICommandObject
    {
        protected static PropertyInfo<P> RegisterProperty<P>(PropertyInfo<P> info) => info;

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected virtual void DataPortal_Execute() => throw new NotSupportedException("DataPortal_Execute is not implemented by " + GetType());

        protected virtual void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex) { }
    }

    /// <summary>Criteria object with managed properties.</summary>
    [Serializable]
    public abstract class CriteriaBase<T> : ManagedObjectBase
    {
        protected static PropertyInfo<P> RegisterProperty<P>(PropertyInfo<P> info) => info;

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);
    }

    /// <summary>Criteria made of a single value.</summary>
    [Serializable]
    public class SingleCriteria<B, C>
    {
        public SingleCriteria(C value)
        {
            Value = value;
        }

        public C Value { get; }
    }
}
