/*
 * Root CSLA object of the restriction dialog for one article, keyed by ArticleId. It owns the
 * betterment list, which owns the variants and their positions. MarkAsOld and
 * CompletePositionsLists walk that tree from here. Save hands the whole graph to the factory and
 * returns a freshly loaded object.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog
{
    using Csla;
    using Factories;
    using Models;
    using Models.TenderManagement;
    using System;

    [Serializable()]
    public sealed class BettermentAndPositionRestrictionDialogObject : DisposableBusinessBase<BettermentAndPositionRestrictionDialogObject>
    {
        #region Business Properties and Methods

        private static readonly PropertyInfo<BettermentAndPositionRestrictionDialogBettermentList> BettermentsProperty = RegisterProperty<BettermentAndPositionRestrictionDialogBettermentList>(p => p.Betterments, RelationshipTypes.Child);
        public BettermentAndPositionRestrictionDialogBettermentList Betterments
        {
            get
            {
                if (!FieldManager.FieldExists(BettermentAndPositionRestrictionDialogObject.BettermentsProperty))
                {
                    this.LoadProperty<BettermentAndPositionRestrictionDialogBettermentList>(BettermentsProperty, BettermentAndPositionRestrictionDialogBettermentList.GetNewList());
                }
                return this.GetProperty<BettermentAndPositionRestrictionDialogBettermentList>(BettermentAndPositionRestrictionDialogObject.BettermentsProperty);
            }
        }

        private long articleId = default(long);
        public long ArticleId
        {
            get
            {
                return articleId;
            }
            internal set
            {
                articleId = value;
            }
        }


        #endregion Business Properties and Methods

        #region State Mangement

        /// <summary>
        /// Overridden only to add the Bindable and Browsable attributes so data binding can use
        /// IsSavable; the value is the base value.
        /// </summary>
        [System.ComponentModel.Bindable(true)]
        [System.ComponentModel.Browsable(true)]
        public override bool IsSavable
        {
            get
            {
                return base.IsSavable;
            }
        }

        internal static BettermentAndPositionRestrictionDialogObject NewObject()
        {
            return new BettermentAndPositionRestrictionDialogObject();
        }

        /// <summary>
        /// Plain auto property, not a registered child, so setting it does not mark the object
        /// dirty. CompletePositionsLists passes it down as it is, including null.
        /// </summary>
        public BettermentPositionList BettermentPositionList { get; set; }

        #endregion

        #region Assistance Methods

        protected override object GetIdValue()
        {
            return this.articleId;
        }

        /// <summary>
        /// Marks the root old, then every betterment, and through them every variant and position.
        /// </summary>
        public void MarkAsOld()
        {
            this.MarkOld();
            foreach (var item in this.Betterments)
            {
                item.MarkAsOld();
            }
        }

        public void CheckValidationRules()
        {
            this.BusinessRules.CheckRules();
        }

        /// <summary>
        /// Saves through the factory, then reloads by the same article id and returns that new
        /// instance. The returned object, not this one, is the reloaded state to continue with.
        /// </summary>
        public BettermentAndPositionRestrictionDialogObject Save()
        {
            BettermentAndPositionRestrictionDialogFactory.SaveObject(this);

            return BettermentAndPositionRestrictionDialogFactory.CreateByArticleId(articleId);            
       }

        public void CompletePositionsLists()
        {
            this.Betterments.CompletePositionsLists(this.BettermentPositionList);
        }

        #endregion
    }
}
