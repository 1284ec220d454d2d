namespace ZenteVel
{
    /// <summary>
    /// The fields a template can hold. Each name is the custom document property a DOCPROPERTY
    /// field shows and the resource key of its caption in the ribbon.
    /// </summary>
    public enum FieldTypes
    {
        Id,
        CompanyName,
        CompanyNameAffix,
        ContactPerson_Salutation,
        ContactPerson_FirstName,
        ContactPerson_LastName,
        PostAddress_Street,
        PostAddress_Line1,
        PostAddress_Line2,
        PostAddress_Line3,
        PostAddress_PostCode,
        PostAddress_City,
        PostAddress_Country,
        DeliverAddress_Street,
        DeliverAddress_Line1,
        DeliverAddress_Line2,
        DeliverAddress_Line3,
        DeliverAddress_PostCode,
        DeliverAddress_City,
        DeliverAddress_Country,
        Address_Salutation,
        PhoneNumber,
        FaxNumber,
        EMailAddress,
        Homepage
    }
}
