using System.Collections.Generic;

namespace Beldelin.PromotionalOffice.Module.Export
{
    /// <summary>
    /// provides data for export to be used by the <see cref="IExportClientModule"/>
    /// </summary>
    public interface IExportDataSource
    {
        /// <summary>
        /// Items are untyped objects, so consumers must know the concrete types.
        /// </summary>
        IEnumerable<object> SourceData { get; }
    }
}
