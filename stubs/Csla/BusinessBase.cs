// Replacement for CSLA written for this project: editable business objects with managed
// properties, editing state, business rules, child objects and a simple edit undo.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using Csla.Core;
using Csla.Rules;

namespace Csla.Core
{
    /// <summary>Non-generic part of every editable business object.</summary>
    [Serializable]
    public abstract class BusinessBase : ManagedObjectBase, IEditableBusinessObject, IParent, INotifyPropertyChanged, INotifyChildChanged, IEditableObject, IPortalChild
    {
        private bool _isNew = true;
        private bool _isDirty = true;
        private bool _isDeleted;
        private bool _isChild;
        private IParent _parent;
        private BusinessRules _businessRules;
        [NonSerialized] private int _bypassPropertyChecks;
        [NonSerialized] private Stack<object[]> _undoStates;
        [NonSerialized] private bool _bindingEdit;
        [NonSerialized] private PropertyChangedEventHandler _propertyChanged;
        [NonSerialized] private EventHandler<ChildChangedEventArgs> _childChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { _childChanged += value; }
            remove { _childChanged -= value; }
        }

        #region State

        [Browsable(false)]
        public virtual bool IsNew => _isNew;

        [Browsable(false)]
        public virtual bool IsDeleted => _isDeleted;

        [Browsable(false)]
        public virtual bool IsSelfDirty => _isDirty;

        [Browsable(false)]
        public virtual bool IsDirty
        {
            get
            {
                if (IsSelfDirty)
                    return true;
                foreach (ITrackStatus child in Fields.Children)
                    if (child.IsDirty)
                        return true;
                return false;
            }
        }

        [Browsable(false)]
        public virtual bool IsSelfValid => BusinessRules.IsValid;

        [Browsable(false)]
        public virtual bool IsValid
        {
            get
            {
                if (!IsSelfValid)
                    return false;
                foreach (ITrackStatus child in Fields.Children)
                    if (!child.IsValid)
                        return false;
                return true;
            }
        }

        /// <summary>
        /// Only IsDirty and IsValid are needed here; CSLA's IsSavable also requires the object not
        /// to be busy and the user to have permission to create, edit or delete it.
        /// </summary>
        [Browsable(false)]
        public virtual bool IsSavable => IsDirty && IsValid;

        [Browsable(false)]
        public bool IsChild => _isChild;

        [Browsable(false)]
        public BrokenRulesCollection BrokenRulesCollection => BusinessRules.GetBrokenRules();

        [Browsable(false)]
        public IParent Parent => _parent;

        IParent IParent.Parent => _parent;

        protected virtual void MarkNew()
        {
            _isNew = true;
            _isDeleted = false;
            MarkDirty();
        }

        protected virtual void MarkOld()
        {
            _isNew = false;
            MarkClean();
        }

        protected void MarkDeleted()
        {
            _isDeleted = true;
            MarkDirty();
        }

        protected void MarkDirty() => MarkDirty(false);

        protected void MarkDirty(bool suppressEvent)
        {
            _isDirty = true;
            if (!suppressEvent)
                OnUnknownPropertyChanged();
        }

        protected void MarkClean()
        {
            _isDirty = false;
            OnUnknownPropertyChanged();
        }

        protected void MarkAsChild() => _isChild = true;

        internal void PortalMarkNew() => MarkNew();

        internal void PortalMarkOld() => MarkOld();

        void IPortalChild.PortalMarkAsChild() => MarkAsChild();

        internal void PortalDelete() => MarkDeleted();

        /// <summary>Marks a root object for deletion; the next Save deletes it.</summary>
        public void Delete()
        {
            if (IsChild)
                throw new NotSupportedException("Can not directly mark a child object for deletion - use its parent collection");
            MarkDeleted();
        }

        void IEditableBusinessObject.DeleteChild()
        {
            if (!IsChild)
                throw new NotSupportedException("Invalid for root objects - use Delete instead");
            MarkDeleted();
        }

        void IEditableBusinessObject.SetParent(IParent parent) => _parent = parent;

        void IParent.ApplyEditChild(IEditableBusinessObject child) { }

        protected virtual object GetIdValue() => null;

        #endregion

        #region Properties

        /// <summary>While the returned object is not disposed, SetProperty loads values as LoadProperty does: without rules, events or marking the object dirty.</summary>
        protected BypassPropertyChecksObject BypassPropertyChecks
        {
            get
            {
                _bypassPropertyChecks++;
                return new BypassPropertyChecksObject(this);
            }
        }

        protected sealed class BypassPropertyChecksObject : IDisposable
        {
            private BusinessBase _owner;

            internal BypassPropertyChecksObject(BusinessBase owner) => _owner = owner;

            public void Dispose()
            {
                if (_owner != null)
                    _owner._bypassPropertyChecks--;
                _owner = null;
            }
        }

        /// <summary>
        /// Every property may be written in this stub, unlike CSLA, whose CanWriteProperty checks
        /// the write authorization rules registered for the property.
        /// </summary>
        protected virtual bool CanWriteProperty(string propertyName) => true;

        /// <summary>The callers register no authorization rules, so every method may run.</summary>
        protected bool CanExecuteMethod(MethodInfo method, bool throwOnFalse) => true;

        protected bool CanWriteProperty(IPropertyInfo propertyInfo, bool throwOnFalse)
        {
            var result = CanWriteProperty(propertyInfo.Name);
            if (!result && throwOnFalse)
                throw new System.Security.SecurityException("Property set not allowed: " + propertyInfo.Name);
            return result;
        }

        protected void SetProperty<P>(PropertyInfo<P> propertyInfo, P newValue) => SetValue(propertyInfo, newValue);

        protected void SetProperty<P>(IPropertyInfo propertyInfo, P newValue) => SetValue(propertyInfo, Utilities.CoerceValue(propertyInfo.Type, newValue));

        protected void SetProperty(IPropertyInfo propertyInfo, object newValue) => SetValue(propertyInfo, Utilities.CoerceValue(propertyInfo.Type, newValue));

        protected void SetPropertyConvert<P, F>(PropertyInfo<P> propertyInfo, F newValue) => SetValue(propertyInfo, Utilities.CoerceValue(typeof(P), newValue));

        private void SetValue(IPropertyInfo propertyInfo, object newValue)
        {
            var oldValue = ReadValue(propertyInfo);
            var changed = oldValue == null ? newValue != null : !oldValue.Equals(newValue);
            if (_bypassPropertyChecks > 0)
            {
                StoreValue(propertyInfo, newValue);
                return;
            }
            CanWriteProperty(propertyInfo, true);
            if (!changed)
                return;
            StoreValue(propertyInfo, newValue);
            PropertyHasChanged(propertyInfo);
        }

        /// <summary>Marks the object dirty, runs the property's rules and raises PropertyChanged.</summary>
        protected virtual void PropertyHasChanged(IPropertyInfo propertyInfo)
        {
            MarkDirty(true);
            var affected = BusinessRules.CheckRules(propertyInfo);
            OnPropertyChanged(propertyInfo);
            foreach (var name in affected)
                if (name != propertyInfo.Name)
                    OnPropertyChanged(name);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void OnPropertyChanged(IPropertyInfo propertyInfo) => OnPropertyChanged(propertyInfo.Name);

        protected void OnUnknownPropertyChanged() => OnPropertyChanged(string.Empty);

        #endregion

        #region Children

        internal override void OnValueReplaced(object oldValue, object newValue)
        {
            Unhook(oldValue);
            Hook(newValue);
        }

        private void Hook(object child)
        {
            if (child is IEditableBusinessObject editable)
                editable.SetParent(this);
            else if (child is IEditableCollection collection)
                collection.SetParent(this);
            else
                return;
            if (child is IBindingList list)
                list.ListChanged += Child_ListChanged;
            else if (child is INotifyPropertyChanged notify)
                notify.PropertyChanged += Child_PropertyChanged;
            if (child is INotifyChildChanged childChanged)
                childChanged.ChildChanged += Child_Changed;
        }

        private void Unhook(object child)
        {
            if (child is IBindingList list)
                list.ListChanged -= Child_ListChanged;
            else if (child is INotifyPropertyChanged notify)
                notify.PropertyChanged -= Child_PropertyChanged;
            if (child is INotifyChildChanged childChanged)
                childChanged.ChildChanged -= Child_Changed;
        }

        private void HookChildren()
        {
            foreach (var child in Fields.Children)
            {
                Unhook(child);
                Hook(child);
            }
        }

        private void Child_PropertyChanged(object sender, PropertyChangedEventArgs e) => OnChildChanged(new ChildChangedEventArgs(sender, e, null));

        private void Child_ListChanged(object sender, ListChangedEventArgs e) => OnChildChanged(new ChildChangedEventArgs(sender, null, e));

        private void Child_Changed(object sender, ChildChangedEventArgs e) => OnChildChanged(e);

        protected virtual void OnChildChanged(ChildChangedEventArgs e) => _childChanged?.Invoke(this, e);

        [OnDeserialized]
        private void OnDeserializedHandler(StreamingContext context) => OnDeserialized(context);

        protected virtual void OnDeserialized(StreamingContext context) => HookChildren();

        #endregion

        #region Rules

        protected BusinessRules BusinessRules => _businessRules ?? (_businessRules = new BusinessRules(this));

        protected virtual void AddBusinessRules() { }

        internal void InitializeBusinessRules() => AddBusinessRules();

        #endregion

        #region Edit levels

        protected int EditLevel => _undoStates?.Count ?? 0;

        /// <summary>Remembers the current field values and state, so CancelEdit can return to them.</summary>
        public void BeginEdit()
        {
            (_undoStates ?? (_undoStates = new Stack<object[]>())).Push(new object[] { Fields.Snapshot(), _isNew, _isDeleted, _isDirty });
        }

        public void CancelEdit()
        {
            if (EditLevel == 0)
                return;
            // The state popped here is a shallow copy of the managed fields only, so child objects
            // get back their place in the fields but keep their own changes, and plain fields stay
            // as they are; CSLA's edit levels also undo private fields not marked NotUndoable and
            // cascade into children.
            var state = _undoStates.Pop();
            foreach (var child in Fields.Children)
                Unhook(child);
            Fields.Restore((Dictionary<string, object>)state[0]);
            _isNew = (bool)state[1];
            _isDeleted = (bool)state[2];
            _isDirty = (bool)state[3];
            HookChildren();
            OnUnknownPropertyChanged();
        }

        public void ApplyEdit()
        {
            if (EditLevel > 0)
                _undoStates.Pop();
            if (EditLevel == 0)
                _parent?.ApplyEditChild(this);
        }

        void IEditableObject.BeginEdit()
        {
            if (_bindingEdit)
                return;
            _bindingEdit = true;
            BeginEdit();
        }

        void IEditableObject.CancelEdit()
        {
            if (!_bindingEdit)
                return;
            _bindingEdit = false;
            CancelEdit();
        }

        void IEditableObject.EndEdit()
        {
            if (!_bindingEdit)
                return;
            _bindingEdit = false;
            ApplyEdit();
        }

        #endregion

        #region Data portal

        [RunLocal]
        protected virtual void DataPortal_Create() => BusinessRules.CheckRules();

        protected virtual void DataPortal_Insert() => throw new NotSupportedException("DataPortal_Insert is not implemented by " + GetType());

        protected virtual void DataPortal_Update() => throw new NotSupportedException("DataPortal_Update is not implemented by " + GetType());

        protected virtual void DataPortal_DeleteSelf() => throw new NotSupportedException("DataPortal_DeleteSelf is not implemented by " + GetType());

        protected virtual void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex) { }

        protected virtual void Child_Create() => BusinessRules.CheckRules();

        #endregion
    }
}

namespace Csla
{
    /// <summary>Editable business object of type T.</summary>
    [Serializable]
    public abstract class BusinessBase<T> : Core.BusinessBase
    {
        /// <summary>
        /// The info is returned without being registered, so a duplicate name goes unnoticed and
        /// both properties would share one stored value, whereas CSLA registers each property for
        /// its type and throws on a duplicate name.
        /// </summary>
        protected static PropertyInfo<P> RegisterProperty<P>(PropertyInfo<P> info) => info;

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression) => CreateProperty<P>(expression, null, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression, RelationshipTypes relationship) => CreateProperty<P>(expression, null, relationship);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression, RelationshipTypes relationship) => CreateProperty<P>(expression, null, relationship);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression, string friendlyName) => CreateProperty<P>(expression, friendlyName, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, P>> expression, string friendlyName) => CreateProperty<P>(expression, friendlyName, RelationshipTypes.None);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression, string friendlyName, RelationshipTypes relationship) =>
            CreateProperty<P>(expression, friendlyName, relationship);

        protected static PropertyInfo<P> RegisterProperty<P>(Expression<Func<T, object>> expression, string friendlyName, P defaultValue) =>
            CreateProperty(expression, friendlyName, defaultValue);

        /// <summary>Saves a root object through the data portal and returns the saved object.</summary>
        public virtual T Save()
        {
            // This Save does not check for an open edit level or a busy object, while CSLA throws
            // when BeginEdit is still in effect or the object is busy.
            if (IsChild)
                throw new InvalidOperationException("Can not directly save a child object");
            if (!IsValid && !IsDeleted)
                throw new ValidationException("Object is not valid and can not be saved");
            if (!IsDirty)
                return (T)(object)this;
            return DataPortal.Update((T)(object)this);
        }

        /// <summary>Returns a deep copy made by serializing the object graph.</summary>
        public virtual T Clone()
        {
            return (T)Serialization.MobileFormatter.Clone(this);
        }
    }
}
