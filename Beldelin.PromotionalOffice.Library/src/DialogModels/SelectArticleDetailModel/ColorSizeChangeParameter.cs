/*
 * Carries the chosen color-size link id plus flags on keeping prices and article texts.
 */
namespace Beldelin.PromotionalOffice.Library.DialogModels.SelectArticleDetailModel
{
    public class ColorSizeChangeParameter
    {
        public long SelectedLinkArticleColorSizeId { get; set; }

        public bool KeepPrices { get; set; }

        public bool KeepArticleTexts { get; set; }
    }
}
