/*
 * Wraps an IndentProcessingDialogObject for editing by grouping its items into cover items, so
 * that one edit can cover several items that share a post target, a dispatch target and a
 * processing type. Create stores the root object and passes each of its items to CoverItems, where
 * the grouping happens. Before the root object is used, GetProcessingDialogObjectWithChanges has
 * to be called so the grouped items take on the values of their main item.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Rules;

namespace Beldelin.PromotionalOffice.Library.DialogModels.IndentProcessing
{
	[Serializable]
	public class IndentProcessingDialogCoverObject : BusinessBase<IndentProcessingDialogCoverObject>
	{
		private static readonly PropertyInfo<IndentProcessingDialogCoverObjectItemCollection> CoverItemsProperty = RegisterProperty<IndentProcessingDialogCoverObjectItemCollection>(p => p.CoverItems);
		public IndentProcessingDialogCoverObjectItemCollection CoverItems
		{
			get
			{
				if (!FieldManager.FieldExists(CoverItemsProperty))
				{
					// LoadProperty, unlike SetProperty, stores the empty collection without
					// marking the object dirty or running rules.
					LoadProperty<IndentProcessingDialogCoverObjectItemCollection>(CoverItemsProperty, new IndentProcessingDialogCoverObjectItemCollection());
				}
				return GetProperty(CoverItemsProperty);
			}
		}

		private static readonly PropertyInfo<IndentProcessingDialogObject> IndentProcessingDialogObjectProperty = RegisterProperty<IndentProcessingDialogObject>(p => p.IndentProcessingDialogObject);
		public IndentProcessingDialogObject IndentProcessingDialogObject
		{
			get => GetProperty(IndentProcessingDialogObjectProperty);
			private set => SetProperty(IndentProcessingDialogObjectProperty, value);
		}



		/// <summary>
		/// Copies each group's main-item values onto the group's other items, then returns the same
		/// root object that was passed to Create.
		/// </summary>
		public IndentProcessingDialogObject GetProcessingDialogObjectWithChanges()
		{
			CoverItems.ApplyChangesFromMainToList();
			return IndentProcessingDialogObject;
		}

		public static IndentProcessingDialogCoverObject Create(IndentProcessingDialogObject indentProcessingDialogObject)
		{
			IndentProcessingDialogCoverObject indentProcessingDialogCoverObject = new IndentProcessingDialogCoverObject();
			indentProcessingDialogCoverObject.IndentProcessingDialogObject = indentProcessingDialogObject;
			foreach (IndentProcessingDialogObjectItem indentProcessingDialogObjectItem in indentProcessingDialogObject.Items)
			{
				indentProcessingDialogCoverObject.CoverItems.Add(indentProcessingDialogObjectItem);
			}
			return indentProcessingDialogCoverObject;
		}


		/// <summary>
		/// Reads the root object's items rather than CoverItems; only rules with Error severity
		/// cause text to be appended, so an item with only warnings adds nothing.
		/// </summary>
		public string GetValidationMessag()
		{
			string message = string.Empty;

			foreach (IndentProcessingDialogObjectItem item in IndentProcessingDialogObject.Items)
			{
				if (item.BrokenRulesCollection.Count != 0)
				{
					foreach (BrokenRule rule in item.BrokenRulesCollection)
					{
						if (rule.Severity == RuleSeverity.Error)
						{
							message += item.BrokenRulesCollection.ToString();
						}
					}
				}
			}
			return message;
		}

		/// <summary>
		/// The status-property notifications in this list are swallowed; a null name and every
		/// other name still reach the base handler.
		/// </summary>
		protected override void OnPropertyChanged(string propertyName)
		{
			if (propertyName != null)
			{
				List<string> list = new List<string>()
				{ "IsSelfValid", "IsValid", "IsSavable", "IsNew", "IsSelfDirty", "IsDirty" };

				if (list.Contains(propertyName))
				{
					return;
				}
			}

			base.OnPropertyChanged(propertyName);
		}
	}
}
