using System;

namespace Beldelin.PromotionalOffice.Common
{
	/// <summary>
	/// structure for known pro assets
	/// </summary>
	[Serializable]
	public enum PrimaryReferenceType
	{
		None = 0,
		Empty=1,
		Customer=2,
		Supplier=3,
		ContactPerson=4,
		Tender=5,
		Production=6,
		Order=7,
		Article=8,
		ComposedArticle=9,
		Delivery=10,
		Invoice=11,
		Sample=12,
		LinkArticle=13,
        LinkArticleColorSize=14,
		Indent=15,
		Discount=16,
        StockReceipt = 17,
        StockTaking=18,
        TimeReservation=19,
        StorageLocation=20,
        StorageArea=21,
        TenderPosition = 22,
        TenderSubArticle = 23,
        TenderBetterment = 24,
        BettermentDetails = 25,
        Betterment = 26,
        IndentPosition = 27,
        IndentBetterment = 28,
	    Reservation = 29,
	    ReservationBetterment = 30,
	    OrderPosition = 31,
	    InvoicePosition = 32,
	    PackingList = 33,
	    PackingListPosition = 34,
	    Lieferschein = 35,
	    LieferscheinPosition = 36,
	    Gutschrift = 37,
        IndentOverview = 38,
        DunningLetter = 39,
        InvoiceList = 40,
        AdvancedInvoice = 41,
        Expense = 42,
		ProductionArticle = 45,
	    StockReceiptCorrection = 46,
	    StockMasterData,
	}
}
