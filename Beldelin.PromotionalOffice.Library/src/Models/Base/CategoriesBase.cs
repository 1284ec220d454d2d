/*
 * Defines a generic CSLA editable base for category records, holding an id, display text, a value,
 * a color value, an in-use flag and a byte-array timestamp. Each value lives in a registered
 * property that is read and written through GetProperty and SetProperty. The in-use flag is always
 * reported as true for the record whose PrimaryId is 1. The only business rule makes Show
 * required.
 */
using System;
using Csla;
using Csla.Rules;
using Csla.Rules.CommonRules;
using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
using Csla.Serialization;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.BusinessRules;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Models.Base
{
	/// <summary>
	/// Serializable so the object can be serialized; the constraint makes T the concrete subclass,
	/// so inherited members are typed to it.
	/// </summary>
	[Serializable]
	public class CategoriesBase<T> : DisposableBusinessBase<T> where T : CategoriesBase<T>
	{
		//-------------------------------------------------------------
		//PROPERTIES
		//-------------------------------------------------------------

		#region Properties
		//-------------------------------------------------------------
		//Definition
		//-------------------------------------------------------------
		private static readonly PropertyInfo<int> PrimaryIdProperty = RegisterProperty<int>(p => p.PrimaryId);
		/// <summary>
		/// Each static PropertyInfo is registered once per type; the accessors below go through
		/// GetProperty and SetProperty, so CSLA stores the value, tracks changes and runs rules on
		/// set.
		/// </summary>
		private static readonly PropertyInfo<string> ShowProperty = RegisterProperty<string>(p => p.Show);
		private static readonly PropertyInfo<string> ValueProperty = RegisterProperty<string>(p => p.Value);
		private static readonly PropertyInfo<string> ColorValueProperty = RegisterProperty<string>(p => p.ColorValue);
		private static readonly PropertyInfo<bool> IsInUseProperty = RegisterProperty<bool>(p => p.IsInUse);
		private static readonly PropertyInfo<byte[]> TimestampProperty = RegisterProperty<byte[]>(p => p.Timestamp);
		//-------------------------------------------------------------
		//Getter/Setters
		//-------------------------------------------------------------
		/// <summary>
		/// PrimaryId
		/// </summary>
		public int PrimaryId
		{
			get { return GetProperty(PrimaryIdProperty); }
			// Only subclasses can assign the id.
			protected set { SetProperty(PrimaryIdProperty, value); }
		}
		/// <summary>
		/// Show
		/// </summary>
		public string Show
		{
			get { return GetProperty(ShowProperty); }
			set { SetProperty(ShowProperty, value); }
		}
		/// <summary>
		/// Value
		/// </summary>
		public string Value
		{
			get { return GetProperty(ValueProperty); }
			set { SetProperty(ValueProperty, value); }
		}
		/// <summary>
		/// ColorValue
		/// </summary>
		public string ColorValue
		{
			get { return GetProperty(ColorValueProperty); }
			set { SetProperty(ColorValueProperty, value); }
		}
		/// <summary>
		/// IsInUse
		/// </summary>
		public bool IsInUse
		{
			// The stored flag is ignored when PrimaryId is 1: a record with PrimaryId 1 and stored
			// false still returns true, while PrimaryId 2 with stored false returns false.
			get { return PrimaryId == 1 ? true : GetProperty(IsInUseProperty); }
			// The stored value is still written for PrimaryId 1, but the getter above overrides it
			// on read.
			protected set { SetProperty(IsInUseProperty, value); }
		}
		/// <summary>
		/// Timestamp
		/// </summary>
		public byte[] Timestamp
		{
			get { return GetProperty(TimestampProperty); }
			set { SetProperty(TimestampProperty, value); }
		}
		#endregion

		//-------------------------------------------------------------
		//BUSINESS RULES
		//-------------------------------------------------------------

		#region Business Rules

		/// <summary>
		/// Business rules that are used in the DataPortal_Insert, DataPortal_Update and DataPortal_DeleteFetchSelf
		/// </summary>
		protected override void AddBusinessRules()
		{
			// Calling the base first keeps any rules it adds alongside the one below.
			base.AddBusinessRules();
			// Required breaks when Show is null or empty, leaving the object invalid until Show is
			// filled.
			BusinessRules.AddRule(new Csla.Rules.CommonRules.Required(ShowProperty));
		}

		#endregion

	}
}
