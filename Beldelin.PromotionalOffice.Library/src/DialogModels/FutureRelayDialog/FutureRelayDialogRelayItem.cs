using Csla;
using Csla.Core;
using Csla.Rules;
using Csla.Rules.CommonRules;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models;
using Beldelin.PromotionalOffice.Library.Translation;
using System;
using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Library.DialogModels.FutureRelayDialog
{
	/// <summary>
	/// One planned quantity and price change for an offer, held as a child of
	/// FutureRelayDialogRelayList; its id is negative until a stored value is assigned through
	/// RelayId.
	/// </summary>
	[Serializable]
	public sealed class FutureRelayDialogRelayItem : DisposableBusinessBase<FutureRelayDialogRelayItem>
	{
		/// <summary>
		/// Date für Lieferung Instanzwert
		/// </summary>
		/// <remarks>Hier nicht zu sehen, siehe DB</remarks>
		private static readonly PropertyInfo<PODate> ChangeDateInternalProperty = RegisterProperty<PODate>(p => p.ChangeDateInternal);

		/// <summary>
		/// Soll die Lieferung gelöscht werden
		/// </summary>
		private static readonly PropertyInfo<bool> ToDeleteProperty = RegisterProperty<bool>(p => p.ToDelete);

		/// <summary>
		/// Eingetragene Lieferung
		/// </summary>
		private static readonly PropertyInfo<long> FutureAmountProperty = RegisterProperty<long>(p => p.FutureAmount);

		/// <summary>
		/// Preis für Lieferung
		/// </summary>
		private static readonly PropertyInfo<decimal> FuturePriceProperty = RegisterProperty<decimal>(p => p.FuturePrice);

		/// <summary>
		/// Preis ist abgeschlossen
		/// </summary>
		private static readonly PropertyInfo<bool> FutureCompletePriceProperty = RegisterProperty<bool>(p => p.FutureCompletePrice);

		/// <summary>
		/// Prüfungswert wegen Menge
		/// </summary>
		private static readonly PropertyInfo<bool> QuantityAllreadyInProperty = RegisterProperty<bool>(p => p.QuantityAllreadyIn);

		/// <summary>
		/// Letze via Anwendung vergebene Lieferungs-Id
		/// </summary>
		private static long lastInsertedId;

		/// <summary>
		/// Date für Lieferung Instanzwert
		/// </summary>
		/// <remarks>Hier nicht zu sehen, siehe DB</remarks>
		public PODate ChangeDateInternal
		{
			get
			{
				return GetProperty(ChangeDateInternalProperty);
			}
			set
			{
				SetProperty(ChangeDateInternalProperty, value);
			}
		}

		/// <summary>
		/// Soll die Lieferung gelöscht werden
		/// </summary>
		public bool ToDelete
		{
			get
			{
				return GetProperty<bool>(ToDeleteProperty);
			}
			set
			{
				SetProperty(ToDeleteProperty, value);
			}
		}

		/// <summary>
		/// Eingetragene Lieferung
		/// </summary>
		public long FutureAmount
		{
			get
			{
				return GetProperty<long>(FutureAmountProperty);
			}
			set
			{
				// Once the item carries a positive stored id, its quantity is fixed and the
				// assignment is silently dropped, so CurrentAmount no longer mirrors into
				// FutureAmount either.
				if (relayId > 0)
				{
					return;
				}
				SetProperty(FutureAmountProperty, value);
			}
		}

		/// <summary>
		/// Preis für Lieferung
		/// </summary>
		public decimal FuturePrice
		{
			get
			{
				return GetProperty<decimal>(FuturePriceProperty);
			}
			set
			{
				SetProperty(FuturePriceProperty, value);
			}
		}

		/// <summary>
		/// Preis ist abgeschlossen
		/// </summary>
		public bool FutureCompletePrice
		{
			get
			{
				return GetProperty(FutureCompletePriceProperty);
			}
			set
			{
				SetProperty(FutureCompletePriceProperty, value);
			}
		}

		/// <summary>
		/// Prüfungswert wegen Menge
		/// </summary>
		public bool QuantityAllreadyIn
		{
			get
			{
				return GetProperty(QuantityAllreadyInProperty);
			}
			set
			{
				SetProperty(QuantityAllreadyInProperty, value);
			}
		}

		/// <summary>
		/// Letztmalig genutzten KennzifferID herunterzählen
		/// </summary>
		private void CreateUniqueId()
		{
			// Ids handed out here count down from -1, -2, ... across every instance in the
			// process, so new items never collide with each other or with positive stored ids. The
			// decrement is not synchronised between threads.
			lastInsertedId--;
			relayId = lastInsertedId;
		}

		/// <summary>
		/// Kennziffer
		/// </summary>
		private long relayId = -1;

		/// <summary>
		/// Kennziffer
		/// </summary>
		public long RelayId
		{
			get
			{
				return relayId;
			}
			internal set
			{
				relayId = value;
			}
		}

		/// <summary>
		/// Anzahlprperty
		/// </summary>
		private long currentAmount = int.MaxValue;

		/// <summary>
		/// Preisproperty
		/// </summary>
		private string currentPrice = String.Empty;

		/// <summary>
		/// Aktuelle Anzahl
		/// </summary>
		public string CurrentAmountString
		{
			get
			{
				if (CurrentAmount == int.MaxValue)
				{
					return TranslatorClass.GetLanguageString("none");
				}
				else
				{
					return currentAmount.ToString();
				}
			}
		}

		/// <summary>
		/// Aktuelle Anzahl
		/// </summary>
		public long CurrentAmount
		{
			get
			{
				return currentAmount;
			}
			set
			{
				currentAmount = value;
				// Copies the current quantity into the planned one so a new item starts unchanged;
				// for a stored item (RelayId > 0) the FutureAmount setter ignores it.
				FutureAmount = value;
			}
		}

		/// <summary>
		/// Aktueller Preis
		/// </summary>
		public string CurrentPrice
		{
			get
			{
				return currentPrice;
			}
			set
			{
				currentPrice = value;
			}
		}

		/// <summary>
		/// Aktueller Preis ist Endpreis
		/// </summary>
		private bool currentCompletePrice;

		/// <summary>
		/// Aktueller Preis ist Endpreis
		/// </summary>
		public bool CurrentCompletePrice
		{
			get
			{
				return currentCompletePrice;
			}
			set
			{
				currentCompletePrice = value;
			}
		}

		/// <summary>
		/// Aktuelle WV-Id
		/// </summary>
		/// <remarks>-1 = Neue WV</remarks>
		private long futureRelayId = -1;

		/// <summary>
		/// Aktuelle WV-Id
		/// </summary>
		/// <remarks>-1 = Neue WV</remarks>
		public long FutureRelayId
		{
			get
			{
				return futureRelayId;
			}
			internal set
			{
				futureRelayId = value;
			}
		}

		/// <summary>
		/// Lieferungstermin
		/// </summary>
		public DateTime ChangeDate
		{
			get
			{
				// Drops any time part, so two changes on the same day compare equal.
				return ChangeDateInternal.Date.Date;
			}
			set
			{
				ChangeDateInternal = (PODate)value.Date;
			}
		}

		/// <summary>
		/// Lieferungstermin als Datenbankdatum
		/// </summary>
		public string ChangeDateString
		{
			get
			{
				return ChangeDateInternal.Text;
			}
			set
			{
				ChangeDateInternal = new PODate(value);
			}
		}


		/// <summary>
		/// Every item, including ones later given a stored id, first draws a fresh negative id
		/// here; MarkAsChild makes the parent list responsible for saving it.
		/// </summary>
		private FutureRelayDialogRelayItem()
			: base()
		{
			MarkAsChild();
			CreateUniqueId();
		}

		protected override void AddBusinessRules()
		{
			// Re-runs the rules of FutureAmount whenever QuantityAllreadyIn changes, because the
			// flag is set by the parent list after the amount has already been validated.
			BusinessRules.AddRule(new Dependency(QuantityAllreadyInProperty, FutureAmountProperty));
			BusinessRules.AddRule(new CheckQuantityRule(FutureAmountProperty));
		}

		private class CheckQuantityRule : BusinessRule
		{
			public CheckQuantityRule(IPropertyInfo primaryProperty)
				: base(primaryProperty)
			{
				this.InputProperties = new List<IPropertyInfo> { PrimaryProperty };
			}

			/// <summary>
			/// Only reports the flag; whether a quantity is taken is decided by the parent list in
			/// OnChildChanged.
			/// </summary>
			protected override void Execute(RuleContext context)
			{
				var target = context.Target as FutureRelayDialogRelayItem;
				if (target == null)
				{
					return;
				}
				if (target.QuantityAllreadyIn)
				{
					String message = DefaultBusinessRulesContext.Current.GetService<Module.Translator.ITranslatorModule>().GetLanguageString("QuantityAllreadyIn");
					context.AddErrorResult(PrimaryProperty, message);
				}
			}
		}

		protected override object GetIdValue()
		{
			// CSLA uses this value as the object's identity, so the unique negative ids keep
			// unsaved items distinct.
			return relayId;
		}

		public void MarkAsOld()
		{
			base.MarkOld();
		}
	}
}
