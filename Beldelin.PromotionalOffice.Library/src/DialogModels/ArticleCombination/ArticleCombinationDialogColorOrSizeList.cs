/*
 * Holds the color or size choices of one dialog column and keeps their check states consistent.
 * OnChildChanged reacts to each Checked change so that special and ordinary items are never
 * checked together. Unchecking the last checked item re-checks the item with id 0 when there is
 * one. UpdateSpecialEntries syncs the special items with the dialog's combination entries.
 * GetColumnText caches a comma-joined label of checked names, which any child change clears.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Csla;
using Csla.Core;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{
	[Serializable]
	public class ArticleCombinationDialogColorOrSizeList : BusinessBindingListBase<ArticleCombinationDialogColorOrSizeList, ArticleCombinationDialogColorOrSizeItem>
	{
		private string columnText;

		public bool IsUseOtherDefinition
		{
			get
			{
				foreach (var item in this)
				{
					if (item.Checked)
					{
						if (item.LinkedWithArticleCombinationDialogCombinationItemId.HasValue)
						{
							return true;
						}
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Matches on ColorOrSizeId only, so a second call with the same id and a different name
		/// leaves the first name in place.
		/// </summary>
		public void AddIfNotExist(long colorId, string colorName)
		{
			foreach (var entry in this)
			{
				if (entry.ColorOrSizeId == colorId)
				{
					return;
				}
			}
			Add(new ArticleCombinationDialogColorOrSizeItem(colorId, colorName));
		}

		public ArticleCombinationDialogColorOrSizeItem GetByColorOrSizeId(long colorId)
		{
			foreach (var item in this)
			{
				if (item.ColorOrSizeId == colorId)
				{
					return item;
				}
			}
			return null;
		}

		protected override void OnChildChanged(ChildChangedEventArgs e)
		{
			// Any child property change invalidates the cached label, not only a change to
			// Checked.
			columnText = null;

			if (e.PropertyChangedArgs != null)
			{
				if (e.PropertyChangedArgs.PropertyName == "Checked")
				{
					var entry = e.ChildObject as ArticleCombinationDialogColorOrSizeItem;
					if(entry != null)
					{
						if(entry.Checked)
						{
							// Setting Checked on other items re-enters this method once for each
							// of them. Because entry stays checked, those nested calls find a
							// checked item and change nothing further.
							if(entry.IsSpecialItem)
							{
								//special item chekced, uncheck others
								foreach (var item in this)
								{
									if(item != entry)
									{
										item.Checked = false;
									}
								}
							}
							else
							{
								foreach (var item in this)
								{
									if (item != entry)
									{
										if (item.IsSpecialItem)
										{
											item.Checked = false;
										}
									}
								}
							}
						}
						else
						{
							// For example, unchecking the only checked item leaves none checked,
							// so the item with id 0 is checked again. An item with a null id is
							// not found by GetByColorOrSizeId(0).
							bool anyEntryIsChecked = false;
							foreach (var item in this)
							{
								if(item.Checked)
								{
									anyEntryIsChecked = true;
									break;
								}
							}
							if(anyEntryIsChecked == false)
							{
								//but entry as checked if all entries are not checked
								var entryToChecked = GetByColorOrSizeId(0);
								if(entryToChecked != null)
								{
									entryToChecked.Checked = true;
								}
							}
						}
					}
				}
			}
			base.OnChildChanged(e);
		}

		public void UpdateSpecialEntries(List<ArticleCombinationDialogCombinationItem> articleEntries, long combinationItemIdToSkip)
		{

			// Removals are collected first because removing inside the foreach would change the
			// list while it is being enumerated.
			var allToRemove = new List<ArticleCombinationDialogColorOrSizeItem>();
			foreach (var entry in this)
			{
				// Only null-id items are looked at here, so an item with id 0 is never removed,
				// even though IsSpecialItem counts it as special.
				if (entry.ColorOrSizeId.HasValue == false)
				{ 
					//inspect only special items
					bool exist = false;
					foreach (var articleEntry in articleEntries)
					{
						if (entry.LinkedWithArticleCombinationDialogCombinationItemId == articleEntry.ArticleCombinationDialogCombinationItemId)
						{
							exist = true;
							break;
						}
					}
					if (exist == false)
					{
						allToRemove.Add(entry);
					}
				}
			}
			foreach (var entryToRemove in allToRemove)
			{
				Remove(entryToRemove);
			}		



			// The skipped entry gets no new special item. An existing one linked to it stays,
			// because that entry is still in articleEntries.
			foreach (var entry in articleEntries)
			{
				if (entry.ArticleCombinationDialogCombinationItemId != combinationItemIdToSkip)
				{
					var exist = GetByArticleCombinationDialogCombinationItemId(entry.ArticleCombinationDialogCombinationItemId);
					if (exist == null)
					{
						Add(ArticleCombinationDialogColorOrSizeItem.CreateSpecialEntry(entry));
					}
				}
			}
		}

		internal ArticleCombinationDialogColorOrSizeItem GetByArticleCombinationDialogCombinationItemId(long articleCombinationDialogCombinationItemId)
		{
			foreach (var entry in this)
			{
				if (entry.LinkedWithArticleCombinationDialogCombinationItemId == articleCombinationDialogCombinationItemId)
				{
					return entry;
				}
			}
			return null;
		}

		/// <summary>
		/// For example, checked Red and Blue give "Red, Blue". With nothing checked, the cached
		/// text is empty.
		/// </summary>
		public string GetColumnText()
		{
			if (columnText == null)
			{
				StringBuilder outPut = new StringBuilder();
				foreach (var entry in this)
				{
					if (entry.Checked == true)
					{
						if (outPut.Length > 0)
						{
							outPut.AppendFormat(", {0}", entry.ColorOrSizeName);
						}
						else
						{
							outPut.AppendFormat("{0}", entry.ColorOrSizeName);
						}
					}
				}
				columnText = outPut.ToString();
			}
			return columnText;
		}
	}
}
