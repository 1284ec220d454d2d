/*
 * Finds the active tender for a given tender's tender number, where active means TenderSuccessor
 * is 0. The data portal runs one text query and leaves the found TenderId in Result, or 0 when no
 * row matches. When a row-version Timestamp is supplied, the active row must also still carry
 * exactly that timestamp.
 */
using System;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.TableEnums;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    [Serializable]
    internal class GetActiveTenderIdCommand : POCommandBase<GetActiveTenderIdCommand>
    {
        readonly long _tenderId;

        public long Result { get;private set; }

        public byte[] Timestamp { get; set; }
        
        internal GetActiveTenderIdCommand(long tenderId)
        {
            _tenderId = tenderId;
        }

        internal GetActiveTenderIdCommand(long tenderId, byte[] timestamp)
        {
            Timestamp = timestamp;
            _tenderId = tenderId;
        }

        protected override void DataPortal_Execute()
        {
            using (var cnn = Database.GetConnectionManager())
            using (var command = cnn.CreateCommand())
            {
                command.CommandType = System.Data.CommandType.Text;
                if (Timestamp == null)
                {
                    // Example: tenders 10 and 11 share a tender number and only 11 has
                    // TenderSuccessor 0, so passing either 10 or 11 returns 11.
                    command.CommandText = "SELECT [TenderId] FROM [Tender] WHERE [TenderNumber] = (SELECT [TenderNumber] FROM [Tender] WHERE [TenderId] = @TenderId) AND [TenderSuccessor] = 0";
                }
                else
                {
                    // The TIMESTAMP test applies to the outer, active row. If that row has changed
                    // since the timestamp was read, no row comes back and Result stays 0.
                    command.CommandText = "SELECT [TenderId] FROM [Tender] WHERE [TenderNumber] = (SELECT [TenderNumber] FROM [Tender] WHERE [TenderId] = @TenderId) AND [TenderSuccessor] = 0 AND [Tender].[TIMESTAMP] = @TIMESTAMP";
                    command.Parameters.Add("TIMESTAMP", Devart.Data.SqlServer.SqlType.Timestamp).Value = Timestamp;
                }

                command.Parameters.Add("TenderId", Devart.Data.SqlServer.SqlType.BigInt).Value = _tenderId;

                using (var reader = new SafeDataReader(command.ExecuteReader()))
                {
                    // Only the first row is read, so if several rows match, SQL Server decides
                    // which TenderId comes back.
                    if (reader.Read())
                    {
                        Result = reader.GetInt64("TenderId");
                    }
                }
            }
        }
    }
}
