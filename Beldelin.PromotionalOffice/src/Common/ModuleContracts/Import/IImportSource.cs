using System;

namespace Beldelin.PromotionalOffice.Common.ModuleContracts.Import
{
    /// <summary>
    /// defines a source of an article picture
    /// </summary>
    public interface IImportSource
    {
        /// <summary>
        /// A source has a numeric Id, a Guid Identifier and a Name.
        /// </summary>
        Int32 Id { get; }
        String Name { get; }
        Guid Identifier { get; }
        Boolean IsSystemSource { get; }
    }
}
