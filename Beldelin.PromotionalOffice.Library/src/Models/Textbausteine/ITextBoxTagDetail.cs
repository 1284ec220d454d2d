namespace Beldelin.PromotionalOffice.Library.Models.Textbausteine
{
    /// <summary>
    /// Marks a text block that can stand behind a tag in a text box.
    /// </summary>
    public interface ITextBoxTagDetail
    {
    }
}
