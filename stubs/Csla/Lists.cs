// Replacement for CSLA written for this project: editable, read-only, name/value and dynamic lists
// built on System.ComponentModel.BindingList.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Csla.Core;

namespace Csla.Core
{
    /// <summary>A binding list that can be locked against changes.</summary>
    [Serializable]
    public abstract class ReadOnlyBindingList<C> : BindingList<C>
    {
        private bool _isReadOnly = true;

        protected ReadOnlyBindingList()
        {
            AllowNew = false;
            AllowEdit = false;
            AllowRemove = false;
        }

        public bool IsReadOnly
        {
            get => _isReadOnly;
            protected set
            {
                _isReadOnly = value;
                AllowEdit = !value;
                AllowRemove = !value;
            }
        }

        public void AddRange(IEnumerable<C> range)
        {
            foreach (var item in range)
                Add(item);
        }

        private void CheckWritable()
        {
            if (IsReadOnly)
                throw new NotSupportedException("The list is read only");
        }

        protected override void InsertItem(int index, C item)
        {
            CheckWritable();
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            CheckWritable();
            base.RemoveItem(index);
        }

        protected override void SetItem(int index, C item)
        {
            CheckWritable();
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            CheckWritable();
            base.ClearItems();
        }
    }
}

namespace Csla
{
    /// <summary>Editable list of child objects C; deleted children wait in DeletedList until saved.</summary>
    [Serializable]
    public abstract class BusinessBindingListBase<T, C> : BindingList<C>, IEditableCollection, IParent, INotifyChildChanged, INotifyBusy, INotifyUnhandledAsyncException, IPortalChild
    {
        /// <summary>
        /// Unlike CSLA's BusinessBindingListBase, this stub keeps no edit level and no undo state,
        /// so BeginEdit, CancelEdit and ApplyEdit on the list and its children do not exist here.
        /// </summary>
        private bool _isChild;
        private IParent _parent;
        private MobileList<C> _deletedList;
        [NonSerialized] private EventHandler<ChildChangedEventArgs> _childChanged;
        [NonSerialized] private EventHandler<RemovingItemEventArgs> _removingItem;

        public event EventHandler<ChildChangedEventArgs> ChildChanged
        {
            add { _childChanged += value; }
            remove { _childChanged -= value; }
        }

        public event EventHandler<RemovingItemEventArgs> RemovingItem
        {
            add { _removingItem += value; }
            remove { _removingItem -= value; }
        }

        protected MobileList<C> DeletedList => _deletedList ?? (_deletedList = new MobileList<C>());

        public bool ContainsDeleted(C item) => DeletedList.Contains(item);

        public void AddRange(IEnumerable<C> range)
        {
            foreach (var item in range)
                Add(item);
        }

        public C[] ToArray()
        {
            var items = new C[Count];
            CopyTo(items, 0);
            return items;
        }

        #region State

        [Browsable(false)]
        public bool IsChild => _isChild;

        [Browsable(false)]
        public virtual bool IsDirty
        {
            get
            {
                if (DeletedList.Count > 0)
                    return true;
                foreach (var item in this)
                    if (item is ITrackStatus status && status.IsDirty)
                        return true;
                return false;
            }
        }

        [Browsable(false)]
        public virtual bool IsValid
        {
            get
            {
                foreach (var item in this)
                    if (item is ITrackStatus status && !status.IsValid)
                        return false;
                return true;
            }
        }

        [Browsable(false)]
        public virtual bool IsSavable => IsDirty && IsValid;

        bool ITrackStatus.IsSelfDirty => IsDirty;
        bool ITrackStatus.IsSelfValid => IsValid;
        bool ITrackStatus.IsNew => false;
        bool ITrackStatus.IsDeleted => false;
        /// <summary>
        /// Busy is always false in this stub, unlike CSLA, where the list reports busy while it or
        /// any child is running an asynchronous operation.
        /// </summary>
        bool INotifyBusy.IsBusy => false;
        bool INotifyBusy.IsSelfBusy => false;

        protected IParent Parent => _parent;

        IParent IParent.Parent => _parent;

        void IEditableCollection.SetParent(IParent parent) => _parent = parent;

        void IParent.ApplyEditChild(IEditableBusinessObject child) { }

        protected void MarkAsChild() => _isChild = true;

        void IPortalChild.PortalMarkAsChild() => MarkAsChild();

        #endregion

        #region Items

        protected override void InsertItem(int index, C item)
        {
            if (item is IEditableBusinessObject child)
                child.SetParent(this);
            if (item is INotifyPropertyChanged notify)
                notify.PropertyChanged += Child_PropertyChanged;
            if (item is INotifyChildChanged childChanged)
                childChanged.ChildChanged += Item_ChildChanged;
            base.InsertItem(index, item);
        }

        /// <summary>Removes the item; a stored child is marked deleted and kept in DeletedList.</summary>
        protected override void RemoveItem(int index)
        {
            var item = this[index];
            _removingItem?.Invoke(this, new RemovingItemEventArgs(item));
            Unhook(item);
            base.RemoveItem(index);
            if (item is IEditableBusinessObject child)
            {
                child.DeleteChild();
                if (!child.IsNew)
                    DeletedList.Add(item);
            }
        }

        protected override void SetItem(int index, C item)
        {
            Unhook(this[index]);
            if (item is IEditableBusinessObject child)
                child.SetParent(this);
            if (item is INotifyPropertyChanged notify)
                notify.PropertyChanged += Child_PropertyChanged;
            if (item is INotifyChildChanged childChanged)
                childChanged.ChildChanged += Item_ChildChanged;
            base.SetItem(index, item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(0);
            base.ClearItems();
        }

        // A new child is made through the data portal (its constructor may be private) and added.
        protected override object AddNewCore()
        {
            var item = Csla.DataPortal.CreateChild<C>();
            Add(item);
            return item;
        }

        private void Unhook(C item)
        {
            if (item is INotifyPropertyChanged notify)
                notify.PropertyChanged -= Child_PropertyChanged;
            if (item is INotifyChildChanged childChanged)
                childChanged.ChildChanged -= Item_ChildChanged;
        }

        protected virtual void Child_PropertyChanged(object sender, PropertyChangedEventArgs e) => OnChildChanged(new ChildChangedEventArgs(sender, e, null));

        private void Item_ChildChanged(object sender, ChildChangedEventArgs e) => OnChildChanged(e);

        protected virtual void OnChildChanged(ChildChangedEventArgs e) => _childChanged?.Invoke(this, e);

        [System.Runtime.Serialization.OnDeserialized]
        private void OnDeserializedHandler(System.Runtime.Serialization.StreamingContext context)
        {
            foreach (var item in this)
            {
                Unhook(item);
                if (item is INotifyPropertyChanged notify)
                    notify.PropertyChanged += Child_PropertyChanged;
                if (item is INotifyChildChanged childChanged)
                    childChanged.ChildChanged += Item_ChildChanged;
            }
        }

        #endregion

        #region Saving

        /// <summary>Saves a root list through the data portal.</summary>
        public virtual T Save()
        {
            if (IsChild)
                throw new InvalidOperationException("Can not directly save a child list");
            if (!IsValid)
                throw new Rules.ValidationException("Object is not valid and can not be saved");
            if (!IsDirty)
                return (T)(object)this;
            return DataPortal.Update((T)(object)this);
        }

        /// <summary>Returns a deep copy made by serializing the list and its children.</summary>
        public virtual T Clone() => (T)Serialization.MobileFormatter.Clone(this);

        protected virtual void DataPortal_Create() { }

        protected virtual void DataPortal_Update() => throw new NotSupportedException("DataPortal_Update is not implemented by " + GetType());

        protected virtual void DataPortal_OnDataPortalException(DataPortalEventArgs e, Exception ex) { }

        protected virtual void Child_Create() { }

        /// <summary>Saves the deleted children, then the changed ones, passing the parameters on.</summary>
        protected virtual void Child_Update(params object[] parameters)
        {
            var raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            try
            {
                foreach (var item in DeletedList)
                    DataPortal.UpdateChild(item, parameters);
                DeletedList.Clear();
                foreach (var item in this)
                    DataPortal.UpdateChild(item, parameters);
            }
            finally
            {
                RaiseListChangedEvents = raise;
            }
        }

        #endregion
    }

    /// <summary>Read-only list of C.</summary>
    [Serializable]
    public abstract class ReadOnlyListBase<T, C> : ReadOnlyBindingList<C>
    {
    }

    /// <summary>Read-only list of key/value pairs.</summary>
    [Serializable]
    public abstract class NameValueListBase<K, V> : ReadOnlyBindingList<NameValueListBase<K, V>.NameValuePair>
    {
        [Serializable]
        public class NameValuePair
        {
            public NameValuePair(K key, V value)
            {
                Key = key;
                Value = value;
            }

            public K Key { get; }

            public V Value { get; }

            public override string ToString() => Convert.ToString(Value);
        }

        public V Value(K key)
        {
            var item = GetItemByKey(key);
            return item == null ? default(V) : item.Value;
        }

        public K Key(V value)
        {
            var item = GetItemByValue(value);
            return item == null ? default(K) : item.Key;
        }

        public bool ContainsKey(K key) => GetItemByKey(key) != null;

        public bool ContainsValue(V value) => GetItemByValue(value) != null;

        public NameValuePair GetItemByKey(K key)
        {
            foreach (var item in this)
                if (EqualityComparer<K>.Default.Equals(item.Key, key))
                    return item;
            return null;
        }

        public NameValuePair GetItemByValue(V value)
        {
            foreach (var item in this)
                if (EqualityComparer<V>.Default.Equals(item.Value, value))
                    return item;
            return null;
        }

        protected virtual void DataPortal_Fetch(object criteria) => throw new NotSupportedException("DataPortal_Fetch is not implemented by " + GetType());
    }

    /// <summary>List of root objects that are saved one by one, when an edit of an item ends or an item is removed.</summary>
    [Serializable]
    public abstract class DynamicBindingListBase<T> : BindingList<T>, IParent
    {
        IParent IParent.Parent => null;

        void IParent.ApplyEditChild(IEditableBusinessObject child)
        {
            var index = IndexOf((T)child);
            if (index >= 0 && child.IsSavable)
                SaveItem(index);
        }

        protected override void InsertItem(int index, T item)
        {
            if (item is IEditableBusinessObject editable)
                editable.SetParent(this);
            if (item is INotifyPropertyChanged notify)
                notify.PropertyChanged += Child_PropertyChanged;
            base.InsertItem(index, item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            if (item is Core.BusinessBase business)
            {
                business.PortalDelete();
                if (!business.IsNew)
                    DataPortal.Update(item);
            }
            base.RemoveItem(index);
        }

        protected virtual void Child_PropertyChanged(object sender, PropertyChangedEventArgs e) { }

        /// <summary>Saves the item at the index through the data portal and returns it.</summary>
        public virtual T SaveItem(int index)
        {
            var item = this[index];
            return item is ITrackStatus status && status.IsDirty ? DataPortal.Update(item) : item;
        }
    }
}
