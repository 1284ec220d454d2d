/*
 * Holds 17 positional members, numbered 0 to 16. The first four match SupplierColumns in both name
 * and value, but PromotionalContentANumber is 4 here and 19 there, so casting an integer from one
 * enum to the other gives a different member.
 */
namespace Beldelin.PromotionalOffice.Library.TableEnums
{
    public enum SupplierListViewColumns
    {
        SupplierId,

        CreditorNumber,

        Name,

        NameAffex,

        PromotionalContentANumber,

        Street1,

        Postcode1,

        City1,

        Street2,

        Postcode2,

        City2,

        ContactPersonLastName,

        ContactPersonFirstName,

        DBCurrencyId,

        IsActive,

        ArticleInfo,

        PhoneNumber,
    }
}
