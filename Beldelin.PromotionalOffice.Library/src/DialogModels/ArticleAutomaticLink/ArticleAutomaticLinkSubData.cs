/*
 * Holds one child row of an automatic article link: source and target article texts, Lacs IDs, a
 * target article id and a Quantity. Only Quantity is a CSLA-managed property; the other values are
 * plain fields. Each instance draws a negative identity from a static counter when it is
 * constructed, and MarkAsOld lets outside code flag it as already saved.
 */
using Csla;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using System;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink
{
	[Serializable()]
	public class ArticleAutomaticLinkSubData : DisposableBusinessBase<ArticleAutomaticLinkSubData>, IArticleAutomaticLinkSubData
	{
		#region Fields

		private static PropertyInfo<Quantity> QuantityProperty = RegisterProperty<Quantity>(p => p.Quantity);
		/// <summary>
		/// Shared by all instances. It starts at zero and is decremented before use, so the first
		/// instance built gets id -1, the next -2, and so on.
		/// </summary>
		private static long lastInsertedId;
		private long id;
		private string fromArticleName;
		private string fromArticleNumber;
		private string fromColorSizeName;
		private long fromLacsID;
		private string toArticleName;
		private string toArticleNumber;
		private string toColorSizeName;
		private long toLacsID;
		private long toArticleId;
		private long linkLacsForAutomaticalInsertId;

		#endregion Fields

		#region Properties

		/// <summary>
		/// Only this value goes through CSLA's GetProperty/SetProperty. Changes here run the rule
		/// added in AddBusinessRules and mark the object dirty; the plain-field properties below do
		/// neither.
		/// </summary>
		public Quantity Quantity
		{
			get { return GetProperty(QuantityProperty); }
			set { SetProperty(QuantityProperty, value); }
		}

		private void CreateUniqueId()
		{
			ArticleAutomaticLinkSubData.lastInsertedId--;
			this.id = ArticleAutomaticLinkSubData.lastInsertedId;
		}

		public long Id
		{
			get { return 1; }
		}

		public string FromArticleName
		{
			get
			{
				return fromArticleName;
			}
			set
			{
				fromArticleName = value;
			}
		}

		public string FromArticleNumber
		{
			get
			{
				return fromArticleNumber;
			}
			set
			{
				fromArticleNumber = value;
			}
		}

		public string FromColorSizeName
		{
			get
			{
				return fromColorSizeName;
			}
			set
			{
				fromColorSizeName = value;
			}
		}

		public long FromLacsID
		{
			get
			{
				return fromLacsID;
			}
			set
			{
				fromLacsID = value;
			}
		}

		public string ToArticleName
		{
			get
			{
				return toArticleName;
			}
			set
			{
				toArticleName = value;
			}
		}

		public string ToArticleNumber
		{
			get
			{
				return toArticleNumber;
			}
			set
			{
				toArticleNumber = value;
			}
		}

		public string ToColorSizeName
		{
			get
			{
				return toColorSizeName;
			}
			set
			{
				toColorSizeName = value;
			}
		}

		public long ToLacsID
		{
			get
			{
				return toLacsID;
			}
			set
			{
				toLacsID = value;
			}
		}

		internal long LinkLacsForAutomaticalInsertId
		{
			get
			{
				return linkLacsForAutomaticalInsertId;
			}
			set
			{
				linkLacsForAutomaticalInsertId = value;
			}
		}

		public long ToArticleId
		{
			get
			{
				return toArticleId;
			}
			set
			{
				toArticleId = value;
			}
		}

		#endregion Properties

		#region Ctros
		/// <summary>
		/// Marks the object as a child, so it is saved through its parent rather than on its own,
		/// then draws its negative id.
		/// </summary>
		public ArticleAutomaticLinkSubData()
		{
			MarkAsChild(); 
			CreateUniqueId();
		}

		#endregion Ctros

		#region Business Rules

		protected override void AddBusinessRules()
		{
			BusinessRules.AddRule(new PositiveQuantityRequiredRule(QuantityProperty));
		}

		#endregion Business Rules

		#region Overrides

		/// <summary>
		/// CSLA identity comes from the counter-based id field, not from the Id property.
		/// </summary>
		protected override object GetIdValue()
		{
			return id;
		}

		#endregion Overrides

		/// <summary>
		/// Exposes the protected MarkOld so outside code can flag this object as no longer new and
		/// as clean.
		/// </summary>
		public void MarkAsOld()
		{
			MarkOld();
		}
	}
}
