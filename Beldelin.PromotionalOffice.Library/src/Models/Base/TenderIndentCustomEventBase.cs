/*
 * Base for CSLA child business objects that describe a custom event, where T is the concrete
 * derived type. Each value lives in a CSLA managed property registered once per closed type, so
 * reads and writes go through GetProperty and SetProperty and take part in rule checking.
 * Validation requires a name of at most 50 characters and a non-empty event date type. When the
 * data portal creates a new child, defaults are loaded with checks bypassed and a negative
 * temporary id is drawn from a shared counter. Only then does the base create run the rules.
 */
namespace Beldelin.PromotionalOffice.Library.Models.Base {
    using System;
    using System.Reflection;
    using System.Threading;

    using Csla;
    using Csla.Data;
    using Csla.Rules.CommonRules;
    using Csla.Serialization;

    using Beldelin.PromotionalOffice.Common;
    using static Beldelin.PromotionalOffice.Library.BusinessRules.CommonRule;
    using Beldelin.PromotionalOffice.Library.Interfaces;
    using Beldelin.PromotionalOffice.Library.Models.Common;

    /// <summary>
    /// The self-referencing constraint lets the RegisterProperty lambdas below name members of T,
    /// and every concrete type must also implement ITenderIndentCustomEvent.
    /// </summary>
    [Serializable]
	public class TenderIndentCustomEventBase<T> : DisposableBusinessBase<T>
		where T : TenderIndentCustomEventBase<T>, ITenderIndentCustomEvent
	{
		#region Attributes

		private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
		private static readonly PropertyInfo<long> OldPrimaryIdProperty = RegisterProperty<long>(p => p.OldPrimaryId);
		private static readonly PropertyInfo<string> NameProperty = RegisterProperty<string>(p => p.Name);
		private static readonly PropertyInfo<EventDateTypeEnum> EventDateTypeProperty = RegisterProperty<EventDateTypeEnum>(c => c.EventDateType);
		private static readonly PropertyInfo<int> EventDateDaysProperty = RegisterProperty<int>(c => c.EventDateDays);
		private static readonly PropertyInfo<EventAssigneeBase> AssigneeProperty = RegisterProperty<EventAssigneeBase>(c => c.Assignee);
		private static readonly PropertyInfo<int> SortNumberProperty = RegisterProperty<int>(c => c.SortNumber);
		private static readonly PropertyInfo<CustomEventTypeEnum> CustomEventTypeProperty = RegisterProperty<CustomEventTypeEnum>(c => c.CustomEventType);
		private static readonly PropertyInfo<long?> VisibleAfterEventIdProperty = RegisterProperty<long?>(c => c.VisibleAfterEventId);
        private static readonly PropertyInfo<bool> HasStoredReferenceValueProperty = RegisterProperty<bool>(c => c.HasStoredReferenceValue);
        private static readonly PropertyInfo<string> CategorieIdStringProperty = RegisterProperty<String>(c => c.CategorieIdString);

        public long PrimaryId {
            get {
                return GetProperty(PrimaryIdProperty);
            }
            // Only derived types may assign the id; new instances get theirs from CreateUniqueId
            // rather than through this setter.
            protected set {
                SetProperty(PrimaryIdProperty, value);
            }
        }

		public long OldPrimaryId {
			get {
				return GetProperty(OldPrimaryIdProperty);
			}
			protected set {
				SetProperty(OldPrimaryIdProperty, value);
			}
		}

		public string Name {
			get {
				return GetProperty(NameProperty);
			}
			set {
				SetProperty(NameProperty, value);
			}
		}

		public EventDateTypeEnum EventDateType {
			get {
				return GetProperty(EventDateTypeProperty);
			}
			set {
				SetProperty(EventDateTypeProperty, value);
			}
		}

		public int EventDateDays {
			get {
				return GetProperty(EventDateDaysProperty);
			}
			set {
				SetProperty(EventDateDaysProperty, value);
			}
		}

		public EventAssigneeBase Assignee {
			get {
				return GetProperty(AssigneeProperty);
			}
			set {
				SetProperty(AssigneeProperty, value);
			}
		}

		public int SortNumber {
			get {
				return GetProperty(SortNumberProperty);
			}
			set {
				SetProperty(SortNumberProperty, value);
			}
		}

		public CustomEventTypeEnum CustomEventType {
			get {
				return GetProperty(CustomEventTypeProperty);
			}
			set {
				SetProperty(CustomEventTypeProperty, value);
			}
		}

		public long? VisibleAfterEventId {
			get {
				return GetProperty(VisibleAfterEventIdProperty);
			}
			set {
				SetProperty(VisibleAfterEventIdProperty, value);
			}
		}

        public bool HasStoredReferenceValue {
            get {
                return GetProperty(HasStoredReferenceValueProperty);
            }
            protected set {
                SetProperty(HasStoredReferenceValueProperty, value);
            }
        }

        public string CategorieIdString
        {
            get
            {
                return GetProperty(CategorieIdStringProperty);
            }
            set
            {
                SetProperty(CategorieIdStringProperty, value);
            }
        }

		#endregion

		#region Methods

		/// <summary>
		/// Required and POMaxLength both target Name, so an empty name and a 51-character name each
		/// leave the object invalid.
		/// </summary>
		protected override void AddBusinessRules() {
			BusinessRules.AddRule(new Required(NameProperty));
			BusinessRules.AddRule(new POMaxLength(NameProperty, 50));
			BusinessRules.AddRule(new EventDateTypeNotEmptyRule(EventDateTypeProperty));

			base.AddBusinessRules();
		}

		#endregion

		#region Create New Instance


		protected void CreateUniqueId()
		{
			// Interlocked.Decrement changes the counter atomically and returns the new value, so
			// concurrent creations never share an id: starting from 0, the first instance gets -1
			// and the next gets -2.
			LoadProperty(PrimaryIdProperty, Interlocked.Decrement(ref lastNewId));
			// OldPrimaryId starts out equal to PrimaryId; LoadProperty sets both without running
			// business rules.
			LoadProperty(OldPrimaryIdProperty, PrimaryId);
		}

		/// <summary>
		/// Because this field is static in a generic class, each closed type T has its own counter,
		/// so two different derived event types can each hand out -1.
		/// </summary>
		private static long lastNewId;

		#endregion

		#region Create

		/// <summary>
		/// Wird daten im Objekt speichern statt in backingField
		/// und führt anschließend hier die Validierungen durch
		/// </summary>
		[RunLocal]
		protected override void Child_Create() {
																// Inside BypassPropertyChecks the setters skip
																// authorization and rule checks, so the defaults
																// below do not trigger validation one at a time.
																using (this.BypassPropertyChecks) {
				this.EventDateType = EventDateTypeEnum.CustomDate;
				this.Assignee = EventAssigneeFactory.Create(EventAssignTypeEnum.TargetAgent);
				this.SortNumber = 1;
				this.CustomEventType = CustomEventTypeEnum.Unique;
				CreateUniqueId();
			}
			// base.Child_Create checks the rules once all defaults are in place; since Name is not
			// set here, a fresh instance starts with the Required rule broken.
			base.Child_Create();
		}

		#endregion

		protected byte[] _timestamp = new byte[8];

		public TenderIndentCustomEventBase()
		{

		}
	}
}
