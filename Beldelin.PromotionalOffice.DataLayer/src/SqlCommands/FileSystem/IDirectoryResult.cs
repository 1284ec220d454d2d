/*
 * Pairs one directory node's data with the data of its children.
 */
namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    using System.Collections.Generic;

    public interface IDirectoryResult
    {
        IDirectory Directory { get; }

        IEnumerable<IChild> Childs { get; }
    }
}
