namespace Beldelin.PromotionalOffice.Library.Models.PersonManagement
{
    /// <summary>
    /// A delivery term with its show value and description.
    /// </summary>
    public interface IDeliveryTermDetails : IDeliveryTerm
    {
        string Show { get; }
        string Description { get; }
    }
}
