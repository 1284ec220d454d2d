/*
 * Holds the buying and selling relay lists for one LacsId in a dialog and saves them through
 * FutureRelayDialogFactory. Each list is created empty the first time it is read. Changes inside
 * either list are turned into property changes here, so the parent's dirty and savable state
 * follows its children. Save writes the object and then returns a fresh object that the factory
 * builds for the same LacsId.
 */
using System;
using Csla;
using Csla.Rules;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Module.Translator;


namespace Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog
{
    [Serializable]
    public sealed class FutureRelayDialogObject : DisposableBusinessBase<FutureRelayDialogObject>
    {
        #region Properties
        private static readonly PropertyInfo<FutureRelayDialogRelayList>
            SellingRelaysProperty = RegisterProperty(p => p.SellingRelays, RelationshipTypes.LazyLoad);
        public FutureRelayDialogRelayList SellingRelays
        {
            get
            {
                // The first read loads an empty list with LoadProperty, which does not mark this
                // object dirty, so reading the property never makes the dialog look changed.
                if (!FieldManager.FieldExists(SellingRelaysProperty))
                {
                    LoadProperty(SellingRelaysProperty, FutureRelayDialogRelayList.GetNewList());
                }
                return GetProperty(SellingRelaysProperty);
            }
        }

        private static readonly PropertyInfo<FutureRelayDialogRelayList>
            BuyingRelaysProperty = RegisterProperty(p => p.BuyingRelays, RelationshipTypes.LazyLoad);
        public FutureRelayDialogRelayList BuyingRelays
        {
            get
            {
                if (!FieldManager.FieldExists(BuyingRelaysProperty))
                {
                    LoadProperty(BuyingRelaysProperty, FutureRelayDialogRelayList.GetNewList());
                }
                return GetProperty(BuyingRelaysProperty);
            }
        }

        private static readonly PropertyInfo<long> LacsIdProperty = RegisterProperty<long>(p => p.LacsId);
        public long LacsId
        {
            get { return GetProperty(LacsIdProperty); }
            set { SetProperty(LacsIdProperty, value); }
        }


        #endregion

        /// <summary>
        /// Uses the plain constructor rather than the data portal; both lists stay unset until they
        /// are first read.
        /// </summary>
        internal static FutureRelayDialogObject NewObject()
        {
            return new FutureRelayDialogObject();
        }

        /// <summary>
        /// Clears the new and dirty state of each relay in both lists, then of this object itself;
        /// reading the lists here creates them empty if they were never read.
        /// </summary>
        public void MarkAsOld()
        {
            foreach (var relayItem in BuyingRelays)
            {
                relayItem.MarkAsOld();
            }

            foreach (var relayItem in SellingRelays)
            {
                relayItem.MarkAsOld();
            }

            MarkOld();
        }

        #region Validationrules

        public void CheckValidationRules()
        {
            BusinessRules.CheckRules();
        }

        #endregion

        #region Save
        /// <summary>
        /// Speichert alle changes in der Datenbank
        /// Gibt ein frisch geladenes Objekt mit den neuen Inhalten wieder
        /// </summary>
        public FutureRelayDialogObject Save()
        {
            // The save must finish before the reload, because the returned value is whatever the
            // factory builds for LacsId afterwards; that instance, not this one, holds the
            // reloaded state.
            FutureRelayDialogFactory.SaveObject(this);

            return FutureRelayDialogFactory.CreateByLacsId(LacsId);
        }
        #endregion

        #region Events

        protected override void OnChildChanged(Csla.Core.ChildChangedEventArgs e)
        {
            base.OnChildChanged(e);
            // A reference comparison picks the list that raised the change; PropertyHasChanged
            // then marks this object dirty, reruns the rules for that property and notifies
            // bindings.
            if (e.ChildObject == BuyingRelays)
            {
                PropertyHasChanged(BuyingRelaysProperty);
            }
            if (e.ChildObject == SellingRelays)
            {
                PropertyHasChanged(SellingRelaysProperty);
            }
        }
        #endregion

        /// <summary>
        /// Gets a value indicating whether this instance is savable.
        /// </summary>
        /// <value><c>true</c> if this instance is savable; otherwise, <c>false</c>.</value>
        [System.ComponentModel.Browsable(true)]
        public override bool IsSavable
        {
            // Returns the base value unchanged; the Browsable(true) attribute makes it visible to
            // component-model binding.
            get { return base.IsSavable; }
        }
    }
}
