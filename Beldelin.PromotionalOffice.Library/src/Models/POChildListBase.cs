using System;
using Csla;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    /// <summary>
    /// This is a generated base class of <see cref="POChildListBase"/> object.
    /// </summary>
    [Serializable]
    public abstract class POChildListBase<T, C> : POBusinessListBase<T, C>
        where T : POChildListBase<T, C>
        where C : POChildBase<C>
    {
        #region Constructor
        /// <summary>
        /// Constructor for the POChildListBase class.
        /// </summary>
        protected POChildListBase()
        {
            MarkAsChild();
        }
        /// <summary>
        /// Constructor for the POChildListBase class with an data reader.
        /// </summary>
        protected POChildListBase(Csla.Data.SafeDataReader dr)
        {
            MarkAsChild();
            Fetch(dr);
        }
        #endregion

        #region CSLA .NET Object Factory Overrides
        /// <summary>
        /// This method is called when a child object should be created and
        /// it loads a new collection with the base information.
        /// </summary>
        protected abstract void Fetch(Csla.Data.SafeDataReader dr);
        #endregion

        #region Insert, Update, Delete Child

        /// <summary>
        /// Save order: deletions first, then inserts and updates of the remaining items, all on the
        /// caller's connection.
        /// </summary>
        internal void Update<P>(SqlConnection cn, P parent)
            where P : POBusinessBase<P>
        {
            // List change events stay off during the save so bound controls do not react to every
            // single item; they are switched back on only if no item throws.
            RaiseListChangedEvents = false;
            foreach (var item in DeletedList)
            {
                item.DeleteSelf(cn, parent);
            }
            // Cleared only after every delete has succeeded; when one throws, the list keeps the
            // removed items.
            DeletedList.Clear();
            foreach (var item in this)
            {
                item.Update(cn, parent);
            }
            RaiseListChangedEvents = true;
        } 
        #endregion
    }
}
