namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    /// <summary>
    /// CustomerId comes first here, although the name mentions an article.
    /// </summary>
    public enum CSLA_Article_SetSaleTaxParameter
    {
        CustomerId,
        SaleTaxId
    }
}
