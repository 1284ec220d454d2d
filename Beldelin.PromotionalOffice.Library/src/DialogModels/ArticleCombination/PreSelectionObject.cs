/*
 * Turns the positions of a Tender or an Indent that hang below one base position into a tree of
 * PreSelectionChildObject entries. Create looks up the base position and keeps its ids.
 * ParseChilds then follows the BelongsToPosition links recursively, one level per call. The Tender
 * and Indent paths are identical apart from the collections they read.
 */
using System.Collections.Generic;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.TenderManagement;
using Beldelin.PromotionalOffice.Library.Models.IndentManagement;

namespace Beldelin.PromotionalOffice.Library.DialogModels.ArticleCombination
{

    /// <summary>
    /// Used for interchange with the Remoting-Component
    /// </summary>
    public class PreSelectionObject
    {
        public long BasePositionId { get; set; }
        public long BaseLinkArticleColorSizeId { get; set; }
        public List<PreSelectionChildObject> Childs { get; set; }

        /// <summary>
        /// Private so instances come only from the Create methods, which expect Childs to already
        /// be an empty list.
        /// </summary>
        private PreSelectionObject()
        {
            Childs = new List<PreSelectionChildObject>();
        }

        public static PreSelectionObject Create(Tender myTender, long basePositionId)
        {
            var result = new PreSelectionObject();
            result.BasePositionId = basePositionId;
            // The base position only supplies BaseLinkArticleColorSizeId; it is not added to
            // Childs, only the positions below it are.
            var basePosition = myTender.TenderPositions.GetItem(basePositionId);
            result.BaseLinkArticleColorSizeId = basePosition.LinkArticleColorSizeId;
            ParseChilds(myTender, basePositionId, result.Childs);
            return result;
        }

        /// <summary>
        /// Each call scans every tender position, so the work grows with the number of positions
        /// times the depth. The recursion ends only if the BelongsToPosition links form a tree
        /// without loops.
        /// </summary>
        private static void ParseChilds(Tender myTender, long basePositionId, List<PreSelectionChildObject> childList)
        {
            foreach (var child in myTender.TenderPositions)
            {
                if (child.BelongsToPosition == basePositionId)
                {
                    var myChild = PreSelectionChildObject.Create(child);
                    //Add Child position to ChildObject
                    ParseChilds(myTender, child.PrimaryId, myChild.Childs);
                    //Add betterments of the positions to the ChildObject
                    foreach (var betterment in child.TenderBetterments)
                    {
                        // Example: base 1, position 2 belongs to 1 and has betterment B, and
                        // position 3 belongs to 2. Result.Childs becomes [B, 2] and 2.Childs
                        // becomes [3], so betterments land in the same list as their position,
                        // ahead of it.
                        var betterId = PreSelectionChildObject.Create(betterment);
                        childList.Add(betterId);
                    }

                    childList.Add(myChild);
                }
            }
        }

        public static PreSelectionObject Create(Indent myIndent, long basePositionId)
        {
            var result = new PreSelectionObject();
            result.BasePositionId = basePositionId;
            var basePosition = myIndent.IndentPositions.GetItem(basePositionId);
            result.BaseLinkArticleColorSizeId = basePosition.LinkArticleColorSizeId;
            ParseChilds(myIndent, basePositionId, result.Childs);
            return result;
        }

        /// <summary>
        /// Same walk as the Tender overload, reading IndentPositions and IndentBetterments instead.
        /// </summary>
        private static void ParseChilds(Indent myIndent, long basePositionId, List<PreSelectionChildObject> childList)
        {
            foreach (var child in myIndent.IndentPositions)
            {
                if (child.BelongsToPosition == basePositionId)
                {
                    var myChild = PreSelectionChildObject.Create(child);
                    //Add Child position to ChildObject
                    ParseChilds(myIndent, child.PrimaryId, myChild.Childs);
                    //Add betterments of the positions to the ChildObject
                    foreach (var betterment in child.IndentBetterments)
                    {
                        var betterId = PreSelectionChildObject.Create(betterment);
                        childList.Add(betterId);
                    }

                    childList.Add(myChild);
                }
            }
        }
    }
}
