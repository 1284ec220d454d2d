/*
 * Generic base for editable CSLA lists whose children are linked to a person rather than saved as
 * rows of their own. Child_Update first unlinks each removed child whose id no longer appears in
 * the list. It then links each new child whose id is not in DeletedList, and clears DeletedList
 * last. Both lookups compare GetId by linear scan. ShortOverview joins the children's short
 * display strings, or returns a translated prompt when the list is empty.
 */
using System;
using System.Data;
using System.Linq;
using Csla;
using Csla.Core;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    [Serializable]
    public abstract class PromoBaseLinkList<T, C> : DisposableBusinessListBase<T, C>
        where T : DisposableBusinessListBase<T, C>
        where C : DisposableBusinessBase<C>, IEditableBusinessObject, Interfaces.ILinkedTable
    {
        /// <summary>
        /// Each concrete list must supply its own factory for new children, such as those created
        /// by data binding.
        /// </summary>
        protected override abstract object AddNewCore();

        /// <summary>
        /// Items are matched by GetId, not by reference. A new child removed and re-added with the
        /// same id is skipped in both passes: the first check finds it in the list and the second
        /// finds it in DeletedList.
        /// </summary>
        protected void Child_Update(Devart.Data.SqlServer.SqlConnection cn, Interfaces.IPerson parent)
        {
            RaiseListChangedEvents = false;
            // update (thus deleting) any deleted child objects
            foreach (var child in DeletedList)
            {
                if (!ContainsItemWithId(child))
                {
                    child.UnLink(cn, parent);
                }
            }

            // add/update any current child objects
            foreach (var child in this)
            {
                // Only new children are linked. Existing children get no call here.
                if (child.IsNew)
                {
                    if (!DeletedListContainsItemWithId(child))
                    {
                        child.Link(cn, parent);
                    }
                }
            }
            // remove deleted entries in the deltelist so they aren't saved two times
            DeletedList.Clear();
            RaiseListChangedEvents = true;
        }

        /// <summary>
        /// Linear scan, so each call costs O(n) and the first pass costs O(deleted × count).
        /// </summary>
        private bool ContainsItemWithId(C itemToSearch)
        {
            foreach (var collectiveInvoice in this)
            {
                if (collectiveInvoice.GetId == itemToSearch.GetId)
                {
                    return true;
                }
            }
            return false;
        }

        private bool DeletedListContainsItemWithId(C itemToSearch)
        {
            foreach (var collectiveInvoice in DeletedList)
            {
                if (collectiveInvoice.GetId == itemToSearch.GetId)
                {
                    return true;
                }
            }
            return false;
        }

        public virtual string ShortOverview
        {
            get
            {
                // An empty list shows the translated "PleaseSelect" text instead of an empty
                // string.
                if (Count == 0)
                {
                    var ts = DefaultApplicationContext.Current.GetService<Module.Translator.ITranslatorModule>();
                    return ts.GetLanguageString("PleaseSelect");
                }
                // For example, children showing "A" and "B" produce "A, B".
                var strg = this.Select(c => c.ShortShowString).ToArray();
                return String.Join(", ", strg);
            }
        }
    }
}
