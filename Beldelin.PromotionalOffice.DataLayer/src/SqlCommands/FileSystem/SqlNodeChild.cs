/*
 * Immutable child-node record filled from ordinals 0 to 6 of the current reader row, with all
 * values copied at construction.
 */
using Csla;
using Csla.Data;

namespace Beldelin.PromotionalOffice.DataLayer.SqlCommands.FileSystem
{
    public class SqlNodeChild : IChild
    {
        public SqlNodeChild(SafeDataReader dataReader)
        {
            this.TreeNodeId = dataReader.GetGuid(0);
            // The node type stays the raw integer from column 1 rather than an enum, because the
            // IChild property is typed as int.
            this.TreeNodeType = dataReader.GetInt32(1);
            this.NodeName = dataReader.GetString(2);
            this.NodeDescription = dataReader.GetString(3);
            // Both dates stay SmartDate values, so a null column comes through as an empty
            // SmartDate instead of failing.
            this.CreatedAt = dataReader.GetSmartDate(4);
            this.LastChangedAt = dataReader.GetSmartDate(5);
            this.CreatorId = dataReader.GetInt64(6);
        }

        #region Implementation of IChild

        public System.Guid TreeNodeId { get; private set; }

        public int TreeNodeType { get; private set; }

        public string NodeName { get; private set; }

        public string NodeDescription { get; private set; }

        public SmartDate CreatedAt { get; private set; }

        public SmartDate LastChangedAt { get; private set; }

        public long CreatorId { get; private set; }

        #endregion
    }
}
