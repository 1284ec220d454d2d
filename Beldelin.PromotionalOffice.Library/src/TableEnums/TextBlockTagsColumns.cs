/*
 * Seven positional members: TextBlockId is 0, TextBlockTag is 1, and the five language names take
 * 2 to 6.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum TextBlockTagsColumns
    {
        TextBlockId,

        TextBlockTag,

        German,

        English,

        Dutch,

        Spanish,

        Italian,
    }
}
