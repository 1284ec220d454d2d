namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// A dispatch type with its show value, description and translated texts.
    /// </summary>
    public interface IDispatchTypeDetail : IDispatchType, ILocalizedItem
    {
    }
}
