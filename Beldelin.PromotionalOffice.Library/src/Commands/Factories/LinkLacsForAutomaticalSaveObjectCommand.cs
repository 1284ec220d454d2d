/*
 * Writes edits from an ArticleAutomaticLinkDataList back to the stored automatic-insert links. For
 * each row, it loads the stored links for that row's color/size entry and removes the ones deleted
 * in the dialog. It then adds links for new sub rows and updates the quantity of changed ones.
 * Each row's link list is saved once, after all of these steps.
 */
namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    using System;
    using Beldelin.PromotionalOffice.Library.DialogModels.ArticleAutomaticLink;
    using Beldelin.PromotionalOffice.Library.Models.ArticleManagement;
    using Beldelin.PromotionalOffice.Library.Models.Base;

    [Serializable]
    internal class LinkLacsForAutomaticalSaveObjectCommand : POCommandBase<LinkLacsForAutomaticalSaveObjectCommand>
    {
        /// <summary>
        /// The same list type that LinkLacsForAutomaticalCreateCommand returns.
        /// </summary>
        private readonly ArticleAutomaticLinkDataList dataList;

        public LinkLacsForAutomaticalSaveObjectCommand(ArticleAutomaticLinkDataList dataList)
        {
            this.dataList = dataList;
        }

        protected override void DataPortal_Execute()
        {
            foreach (var item in this.dataList)
            {
                var linkLacs = LinkLacsForAutomaticalInsertList.GetListByLinkArticleColorSizeId(item.LacsID);
                var deletedItems = item.SubList.GetDeletedList();
                foreach (var deleted in deletedItems)
                {
                    // A sub row with an id of zero or below was never stored, so there is nothing
                    // to remove.
                    if (deleted.LinkLacsForAutomaticalInsertId > 0)
                    {
                        linkLacs.Remove(linkLacs.GetItem(deleted.LinkLacsForAutomaticalInsertId));
                    }
                }

                foreach (var subItem in item.SubList)
                {
                    LinkLacsForAutomaticalInsertItem newItem;
                    // An id of zero or below marks a sub row with no stored link yet. For example,
                    // id 0 creates a new link with its from, to and target article copied, while
                    // id 42 fetches stored link 42.
                    if (subItem.LinkLacsForAutomaticalInsertId <= 0)
                    {
                        newItem = linkLacs.AddNew();
                        newItem.FromLacsId = subItem.FromLacsID;
                        newItem.ToLacsId = subItem.ToLacsID;
                        newItem.ToArticleId = subItem.ToArticleId;
                    }
                    else
                    {
                        // Stored links whose sub row is unchanged are skipped.
                        if (!subItem.IsDirty)
                        {
                            continue;
                        }

                        newItem = linkLacs.GetItem(subItem.LinkLacsForAutomaticalInsertId);
                    }

                    // Quantity is the only field written to an existing link.
                    newItem.Quantity = subItem.Quantity;
                }

                // Saved once per row, after removals, additions and updates.
                linkLacs.Save();
            }
        }
    }
}
