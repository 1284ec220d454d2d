/*
 * Contract for a record that can be linked to, or unlinked from, an IPerson parent through a given
 * SqlConnection.
 */
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Interfaces
{
    public interface ILinkedTable
    {
        long GetId { get; }
        string ShortShowString { get; }
        void UnLink(SqlConnection cn, IPerson parent);
        void Link(SqlConnection cn, IPerson parent);
    }
}
