using System;
using System.Data.SqlTypes;
using System.Linq;
using Csla;
using Csla.Security;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.Criterias;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
	/// <summary>
	/// LinkForPositionRestrictionList (editable child list).<br/>
	/// This is a generated base class of <see cref="LinkForPositionRestrictionList"/> business object.
	/// </summary>
	/// <remarks>
	/// The items of the collection are <see cref="LinkForPositionRestrictionItem"/> objects.
	/// </remarks>
	[Serializable]
	public class LinkForPositionRestrictionList : POChildListBase<LinkForPositionRestrictionList, LinkForPositionRestrictionItem>
	{
        #region Extended Methods
        /// <summary>
        /// New rows added through data binding get a unique id straight away, the same as from
        /// NewObject.
        /// </summary>
        protected override object AddNewCore()
		{
			var item = LinkForPositionRestrictionItem.NewObject();
			Add(item);
			return item;
		}  
        #endregion
		#region Constructor
		protected LinkForPositionRestrictionList()
		{
			// Prevent direct creation
		}
		protected LinkForPositionRestrictionList(Csla.Data.SafeDataReader dr)
			: base(dr)
		{
			// Prevent direct creation
		} 
		#endregion

        #region CSLA .NET Object Factory Overrides
        /// <summary>
        /// Loads the items of the collection from the data reader.
        /// </summary>
        protected override void Fetch(Csla.Data.SafeDataReader dr)
        {
            // Events are suppressed while loading so the reader rows do not raise one notification
            // per item.
            RaiseListChangedEvents = false;
            // An empty reader leaves an empty list; items keep the order the query returns.
            while (dr.Read())
            {
                Add(LinkForPositionRestrictionItem.GetObject(dr));
            }
            RaiseListChangedEvents = true;
        }
        #endregion

        #region Factory Methods
        /// <summary>
		/// Factory method. Creates a new collection of <see cref="LinkForPositionRestrictionList"/> objects.
		/// </summary>
		/// <returns>A reference to the created <see cref="LinkForPositionRestrictionList"/> collection.</returns>
		internal static LinkForPositionRestrictionList GetNewList()
		{
			return new LinkForPositionRestrictionList();
		}
		/// <summary>
		/// Factory method. Creates a new collection of <see cref="LinkForPositionRestrictionList"/> objects, based on given parameters.
		/// </summary>
		/// <param name="dr">The SafeDataReader to use.</param>
        /// <returns>A reference to the fetched <see cref="LinkForPositionRestrictionList"/> collection.</returns>
		internal static LinkForPositionRestrictionList GetList(Csla.Data.SafeDataReader dr)
		{
			return new LinkForPositionRestrictionList(dr);
		}
        #endregion
        
        /// <summary>
        /// Looks up the restriction for one variant and position; returns the first match or null
        /// when none exists, so duplicates after the first are never returned.
        /// </summary>
        public LinkForPositionRestrictionItem GetItem(long linkArticleColorSizeId, long positionId)
        {
            foreach (var item in this)
            {
                if (item.PositionId == positionId && item.LacsId == linkArticleColorSizeId)
                {
                    return item;
                }
            }
            return null;
        }
    }
}
