/*
 * Finds the Lieferschein that owns a given Lieferschein position. DataPortal_Execute first reads
 * the position's LieferscheinId with a parameterized query, then loads the full object through
 * Lieferschein.GetByPrimaryIdOnServer and stores it in Result.
 */
using System;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Factories;
using Beldelin.PromotionalOffice.DataLayer;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.StockManagement
{
    [Serializable]
    internal class LieferscheinGetByLieferscheinPositionIdCommand : POCommandBase<LieferscheinGetByLieferscheinPositionIdCommand>
    {
        private readonly long lieferscheinPositionId;
        /// <summary>
        /// Null until DataPortal_Execute has run. This class offers no static Execute, so a caller
        /// must run the command before reading Result.
        /// </summary>
        private Lieferschein result;

        public LieferscheinGetByLieferscheinPositionIdCommand(long lieferscheinPositionId)
        {
            this.lieferscheinPositionId = lieferscheinPositionId;
        }

        public Lieferschein Result
        {
            get { return result; }
        }

        protected override void DataPortal_Execute()
        {
            using (var cmg = Database.GetConnectionManager())
            {
                long lieferscheinId;

                using(var cmd = cmg.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = "SELECT [LieferscheinId] FROM [LieferscheinPosition] WHERE [LieferscheinPositionId] = @LieferscheinPositionId";

                    cmd.Parameters.AddWithValue(SQLParams.CreateParamString(LieferscheinPositionColumns.LieferscheinPositionId), this.lieferscheinPositionId);
                    using (var reader = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        // Only the first row is read before the id is taken from it.
                        reader.Read();
                        lieferscheinId =
                            reader.GetInt64(LieferscheinPositionColumns.LieferscheinId.ToString());
                    }
                }

                // Loaded only after the reader and command are disposed, so the second lookup does
                // not run while the first reader is still open.
                this.result = Lieferschein.GetByPrimaryIdOnServer(lieferscheinId);
            }
        }

    }
}
