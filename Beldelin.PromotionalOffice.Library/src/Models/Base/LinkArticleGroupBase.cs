/*
 * Defines a generic CSLA editable base for a link between a source id and a target id, tagged with
 * a reference type and an article group id. Child_Fetch loads only the article group id from an
 * ArticleGroup and then marks the object old. Child_Insert receives an owner and returns without
 * doing anything, and no business rules are added here.
 */
using System;
using System.ComponentModel.DataAnnotations;
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
    /// <summary>
    /// The constraint makes T the concrete subclass, so the inherited CSLA members are typed to it.
    /// </summary>
    [Serializable]
    public class LinkArticleGroupBase<T> : DisposableBusinessBase<T> where T : LinkArticleGroupBase<T>
    {

        #region Properties
        //-------------------------------------------------------------
        //Definition
        //-------------------------------------------------------------
        private static readonly PropertyInfo<long> SourceIdProperty = RegisterProperty<long>(p => p.SourceId);
        /// <summary>
        /// All four properties have public setters and no business rules, so any value can be
        /// assigned.
        /// </summary>
        private static readonly PropertyInfo<long> TargetIdProperty = RegisterProperty<long>(p => p.TargetId);
        /// <summary>
        /// The enum type PrimaryReferenceType comes from the Common namespace and shares its name
        /// with this property.
        /// </summary>
        private static readonly PropertyInfo<PrimaryReferenceType> PrimaryReferenceTypeProperty = RegisterProperty<PrimaryReferenceType>(p => p.PrimaryReferenceType);
        private static readonly PropertyInfo<long> ArticleGroupIdProperty = RegisterProperty<long>(p => p.ArticleGroupId);
        //-------------------------------------------------------------
        //Getter/Setters
        //-------------------------------------------------------------
        /// <summary>
        /// SourceId
        /// </summary>
        public long SourceId
        {
            get { return GetProperty(SourceIdProperty); }
            set { SetProperty(SourceIdProperty, value); }
        }
        /// <summary>
        /// TargetId
        /// </summary>
        public long TargetId
        {
            get { return GetProperty(TargetIdProperty); }
            set { SetProperty(TargetIdProperty, value); }
        }
        /// <summary>
        /// PrimaryReferenceType
        /// </summary>
        public PrimaryReferenceType PrimaryReferenceType
        {
            get { return GetProperty(PrimaryReferenceTypeProperty); }
            set { SetProperty(PrimaryReferenceTypeProperty, value); }
        }
        /// <summary>
        /// ArticleGroupId
        /// </summary>
        public long ArticleGroupId
        {
            get { return GetProperty(ArticleGroupIdProperty); }
            set { SetProperty(ArticleGroupIdProperty, value); }
        }
        #endregion

        //-------------------------------------------------------------
        //CHILD AND ROOT
        //-------------------------------------------------------------

        #region Child and Root Fetch Operations



        protected void Child_Fetch(Models.ArticleManagement.ArticleGroup articleGroup)
        {
            // Rule and authorization checks are suspended while the fetched value is copied in.
            using (BypassPropertyChecks)
            {
                // Only the group id is taken from the article group; SourceId, TargetId and
                // PrimaryReferenceType keep their defaults.
                ArticleGroupId = articleGroup.ArticleGroupId;
            }
            // Called after the copy so the object ends up neither new nor dirty, which makes a
            // later save treat it as an existing record.
            MarkOld();
        }

        /// <summary>
        /// CSLA calls this on child insert with the owner; the body is empty, so nothing is saved
        /// from here.
        /// </summary>
        protected void Child_Insert(Interfaces.IOwner owner)
        {
        }
        #endregion

    }
}
