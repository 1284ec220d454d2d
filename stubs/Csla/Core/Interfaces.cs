// Replacement for CSLA written for this project: the Csla.Core interfaces and event arguments the
// business objects and lists share.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Csla.Core
{
    /// <summary>Editing state of a business object or list.</summary>
    public interface ITrackStatus
    {
        bool IsValid { get; }
        bool IsSelfValid { get; }
        bool IsDirty { get; }
        bool IsSelfDirty { get; }
        bool IsDeleted { get; }
        bool IsNew { get; }
        bool IsSavable { get; }
        bool IsChild { get; }
    }

    /// <summary>An object that owns child objects.</summary>
    public interface IParent
    {
        IParent Parent { get; }
        void ApplyEditChild(IEditableBusinessObject child);
    }

    /// <summary>An editable object that can live as a child of a parent.</summary>
    public interface IEditableBusinessObject : ITrackStatus
    {
        void DeleteChild();
        void SetParent(IParent parent);
    }

    /// <summary>An editable list that can live as a child of a parent.</summary>
    public interface IEditableCollection : ITrackStatus
    {
        void SetParent(IParent parent);
    }

    /// <summary>An object that raises ChildChanged when one of its children changes.</summary>
    public interface INotifyChildChanged
    {
        event EventHandler<ChildChangedEventArgs> ChildChanged;
    }

    public interface INotifyBusy
    {
        bool IsBusy { get; }
        bool IsSelfBusy { get; }
    }

    public interface INotifyUnhandledAsyncException
    {
    }

    /// <summary>A command object run through DataPortal.Execute.</summary>
    public interface ICommandObject
    {
    }

    /// <summary>Tells which child changed and how.</summary>
    public class ChildChangedEventArgs : EventArgs
    {
        public ChildChangedEventArgs(object childObject, PropertyChangedEventArgs propertyArgs, ListChangedEventArgs listArgs)
        {
            ChildObject = childObject;
            PropertyChangedArgs = propertyArgs;
            ListChangedArgs = listArgs;
        }

        public object ChildObject { get; }
        public PropertyChangedEventArgs PropertyChangedArgs { get; }
        public ListChangedEventArgs ListChangedArgs { get; }
        public NotifyCollectionChangedEventArgs CollectionChangedArgs { get; }
    }

    /// <summary>Raised by a list before an item is removed.</summary>
    public class RemovingItemEventArgs : EventArgs
    {
        public RemovingItemEventArgs(object removingItem)
        {
            RemovingItem = removingItem;
        }

        public object RemovingItem { get; }
    }

    [Serializable]
    public class MobileList<T> : List<T>
    {
        public MobileList() { }

        public MobileList(IEnumerable<T> collection) : base(collection) { }
    }
}

namespace Csla
{
    /// <summary>Marks a field that an edit undo leaves as it is.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class NotUndoableAttribute : Attribute
    {
    }
}
