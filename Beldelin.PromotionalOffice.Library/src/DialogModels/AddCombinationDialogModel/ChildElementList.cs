/*
 * Holds a dialog's child elements, with at most one element per type-and-number pair when the list
 * is filled through GetOrCreateChild. That method returns an existing match or creates, appends
 * and returns a new element.
 */
using Csla;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.AddCombinationDialogModel
{
    [Serializable]
    public class ChildElementList : BusinessBindingListBase<ChildElementList, ChildElement>
    {
        public ChildElement GetOrCreateChild(Beldelin.PromotionalOffice.Library.Models.ArticleManagement.ArticleCombinationItem combination)
        {
            foreach (var child in this)
            {
                // A match needs both type and number to be equal. A null number matches only
                // another null.
                if (child.CombinationType == combination.CombinationType && child.CombinationNumber == combination.CombinationNumber)
                {
                    return child;
                }
            }

            var newChild = ChildElement.Create(combination);
            Add(newChild);
            return newChild;
        }

        public bool ContainsControlName(string controlName)
        {
            // Control names derive from CreationId, so this scan finds an element by its id.
            foreach(ChildElement ce in this)
            {
                if(ce.ControlName == controlName)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Appends copies after any existing elements. Each copy is built through the constructor,
        /// so it gets a new CreationId and control name, and its values go through the normal
        /// setters.
        /// </summary>
        internal void CopyFrom(ChildElementList childs)
        {
            foreach(ChildElement childFrom in childs)
            {
                ChildElement c = new ChildElement();
                c.CombinationType =childFrom.CombinationType;
                c.CombinationNumber = childFrom.CombinationNumber;
                c.SelectedSelection = childFrom.SelectedSelection;
                c.PossableSelections.CopyFrom(childFrom.PossableSelections);
                this.Add(c);
            }
        }
    }
}
