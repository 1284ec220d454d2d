using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Models.Common;
using System;

namespace Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel
{
	/// <summary>
	/// Holds the article data shown in the dialog; only the variant, quantity and packaging mode
	/// chosen are settable from outside the library.
	/// </summary>
	[Serializable]
	public class SelectArticleDetailDialogObject : DisposableBusinessBase<SelectArticleDetailDialogObject>
	{
		/// <summary>
		/// ID des Artikels
		/// </summary>
		private long articleId;

		/// <summary>
		/// Name des Artikels
		/// </summary>
		private string articleName = String.Empty;

		/// <summary>
		/// Nummer des Artikels
		/// </summary>
		private string articleNumber = String.Empty;

		/// <summary>
		/// Bestellnummer des Artikels
		/// </summary>
		private string articleOrderNumber = String.Empty;

		/// <summary>
		/// Farben und Größen des Artikels
		/// </summary>
		private readonly SelectArticleDetailDialogColorSizeList colorSizes = new SelectArticleDetailDialogColorSizeList();

		/// <summary>
		/// Artikeltyp
		/// </summary>
		private PrimaryReferenceType articleType;

		/// <summary>
		/// Selektierte farbgrößen ID
		/// </summary>
		private long selectedLinkArticleColorSizeId;

		/// <summary>
		/// Bestellmenge
		/// </summary>
		private Quantity quantity;

		/// <summary>
		/// Selektierter PositionPackageMode in <see cref="PositionPackageMode"/>
		/// </summary>
		private PositionPackageMode selectedPositionPackageMode;

		/// <summary>
		/// ID des Artikels
		/// </summary>
		public long ArticleId
		{
			get { return articleId; }
			internal set { articleId = value; }
		}

		/// <summary>
		/// Name des Artikels
		/// </summary>
		public string ArticleName
		{
			get { return articleName; }
			internal set { articleName = value; }
		}

		/// <summary>
		/// Nummer des Artikels
		/// </summary>
		public string ArticleNumber
		{
			get { return articleNumber; }
			internal set { articleNumber = value; }
		}

		/// <summary>
		/// Bestellnummer des Artikels
		/// </summary>
		public string ArticleOrderNumber
		{
			get { return articleOrderNumber; }
			internal set { articleOrderNumber = value; }
		}

		/// <summary>
		/// Farben und größen des Artikels
		/// </summary>
		public SelectArticleDetailDialogColorSizeList ColorSizes
		{
			get { return colorSizes; }
		}

		/// <summary>
		/// Artikeltyp
		/// </summary>
		public PrimaryReferenceType ArticleType
		{
			get { return articleType; }
			internal set { articleType = value; }
		}

		/// <summary>
		/// Selektierte farbgrößen ID
		/// </summary>
		public long SelectedLinkArticleColorSizeId
		{
			get { return selectedLinkArticleColorSizeId; }
			// Not checked against ColorSizes; use ColorSizes.GetByLacsId to resolve it, and allow
			// for null when no variant has the id.
			set { selectedLinkArticleColorSizeId = value; }
		}

		/// <summary>
		/// Bestellmenge
		/// </summary>
		public Quantity Quantity
		{
			get { return quantity; }
			// Plain field with no validation or change notification, unlike the CSLA-managed
			// properties of FutureRelayDialogRelayItem.
			set { quantity = value; }
		}

		/// <summary>
		/// Selektierter PositionPackageMode in <see cref="PositionPackageMode"/>
		/// </summary>
		public PositionPackageMode SelectedPositionPackageMode
		{
			get { return selectedPositionPackageMode; }
			set { selectedPositionPackageMode = value; }
		}
	}
}
