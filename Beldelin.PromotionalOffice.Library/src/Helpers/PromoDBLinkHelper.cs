/*
 * Runs a named stored procedure on a connection supplied by the caller, passing a source id, an
 * owner id and a PrimaryReferenceType. Link and Unlink each build a short-lived helper that holds
 * these arguments and call Execute, which runs the procedure without reading any results. The
 * connection is neither opened nor closed here, so the caller owns its state and any transaction.
 */
using System.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Helpers
{
    internal class PromoDBLinkHelper
    {
        private readonly SqlConnection cn;
        private readonly string procedureName;
        private readonly long targetId;
        private readonly long ownerid;
        private readonly PrimaryReferenceType type;

        private PromoDBLinkHelper(SqlConnection cn, string procedureName, long targetId, long ownerid, PrimaryReferenceType type)
        {
            this.cn = cn;
            this.procedureName = procedureName;
            this.targetId = targetId;
            this.ownerid = ownerid;
            this.type = type;
        }

        internal static void Unlink(SqlConnection cn, string unlinkQuery, long targetId, long ownerid, PrimaryReferenceType type)
        {
            var helper = new PromoDBLinkHelper(cn, unlinkQuery, targetId, ownerid, type);
            helper.Execute();
        }

        /// <summary>
        /// Link and Unlink run the same code; which action happens depends only on the procedure
        /// name passed in as linkQuery or unlinkQuery.
        /// </summary>
        internal static void Link(SqlConnection cn, string linkQuery, long targetId, long ownerid, PrimaryReferenceType type)
        {
            var helper = new PromoDBLinkHelper(cn, linkQuery, targetId, ownerid, type);
            helper.Execute();
        }

        private void Execute()
        {
            using (SqlCommand cmd = cn.CreateCommand())
            {
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.CommandText = procedureName;

                cmd.Parameters.Add("@SourceId", SqlType.BigInt).Value = targetId;
                cmd.Parameters.Add("@OwnerId", SqlType.BigInt).Value = ownerid;
                // The parameter is typed Int, so the reference type reaches the procedure as an
                // integer.
                cmd.Parameters.Add("@PrimaryReferenceTypeId", SqlType.Int).Value = type;

                cmd.ExecuteNonQuery();
            }
        }
    }
}
