/*
 * Static entry points for the betterment and position restriction dialog: create the dialog object
 * for an article, load one betterment item through the GetBetterment command, and save. Saving
 * turns the dialog object into the article's LinkForBettermentRestrictionList with
 * GetSavableObject and then saves that list. The load and save paths unwrap a DataPortalException
 * and rethrow its business exception instead.
 */
using Csla;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Commands.Factories;
using Beldelin.PromotionalOffice.Library.DialogModels.BettermentAndPositionRestrictionDialog;
using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;

namespace Beldelin.PromotionalOffice.Library.Factories
{
    public static class BettermentAndPositionRestrictionDialogFactory
    {
        public static BettermentAndPositionRestrictionDialogObject CreateByArticleId(long articleId)
        {
            return BettermentAndPositionRestrictionDialogCreateObjectCommand.Execute(articleId);
        }

        public static BettermentAndPositionRestrictionDialogBettermentItem GetBettermentForRestriction(long bettermentId)
        {
            try
            {
                var command = new BettermentAndPositionRestrictionDialogGetBettermentCommand(bettermentId);
                command = DataPortal.Execute(command);
                return command.Result;
            }
            catch (DataPortalException dex)
            {
                // Callers see the business exception itself rather than the data portal wrapper.
                throw dex.BusinessException;
            }
        }

        public static void SaveObject(BettermentAndPositionRestrictionDialogObject dialogObject)
        {
            try
            {
                var saveableList = GetSavableObject(dialogObject);
                saveableList.Save();
            }
            catch (DataPortalException dex)
            {
                throw dex.BusinessException;
            }
        }

        public static LinkForBettermentRestrictionList GetSavableObject(BettermentAndPositionRestrictionDialogObject dialogObject)
        {
            // The dialog's state is applied as changes on top of the list reloaded for the
            // article, not written as a fresh set.
            var list = LinkForBettermentRestrictionList.GetListByArticleId(dialogObject.ArticleId);
            var deleteList = dialogObject.Betterments.GetDeletedBettermentItems();
            var itemsForDelete = new System.Collections.Generic.List<LinkForBettermentRestrictionItem>();
            foreach (var item in deleteList)
            {
                // An id of 0 marks a betterment added in the dialog and never stored, so there is
                // no stored entry to remove.
                if (item.LinkForBettermentRestrictionId == 0)
                    continue;
                var deleteItem = list.GetItem(item.LinkForBettermentRestrictionId);
                itemsForDelete.Add(deleteItem);
            }
            foreach (var item in itemsForDelete)
            {
                list.Remove(item);
            }
            foreach (var betterment in dialogObject.Betterments)
            {
                // A betterment new to the dialog gets a new list entry carrying its BettermentId,
                // which the lookup below then finds again, so new and existing betterments share
                // the same position handling.
                if (betterment.LinkForBettermentRestrictionId == 0)
                {
                    var newBefermentItem = list.AddNew();
                    if (newBefermentItem != null)
                        newBefermentItem.BettermentId = betterment.BettermentId;
                }
                var currentBefermentItem = list.GetItemByBettermentId(betterment.BettermentId);
                foreach (var colorSizeItem in betterment.ColorSizes)
                {
                    foreach (var positionItem in colorSizeItem.Positions)
                    {
                        // Four cases per position: stored and now inactive removes its stored
                        // restriction; stored and active is left as is; unstored and inactive is
                        // skipped; unstored and active adds a restriction. Example: an unstored
                        // position marked active under color-size LacsId 7 yields a new
                        // restriction with LacsId 7 and that PositionId.
                        if (positionItem.LinkForPositionRestrictionId != 0)
                        {
                            if (!positionItem.IsActive)
                            {
                                var positionRestrictionMarkedForDeletion = currentBefermentItem.PositionRestrictionList.GetItem(positionItem.LinkForPositionRestrictionId);
                                currentBefermentItem.PositionRestrictionList.Remove(positionRestrictionMarkedForDeletion);
                            }
                        }
                        else
                        {
                            if (!positionItem.IsActive) continue;

                            var newPositionRestriction = currentBefermentItem.PositionRestrictionList.AddNew();
                            if (newPositionRestriction == null) continue;

                            newPositionRestriction.LacsId = colorSizeItem.LacsId;
                            newPositionRestriction.PositionId = positionItem.PositionId;
                        }
                    }
                }
            }
            // The caller is expected to save the returned list.
            return list;
        }
    }

}
