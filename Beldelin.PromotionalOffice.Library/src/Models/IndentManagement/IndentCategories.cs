/*
 * Represents one indent category and reads, inserts, updates and deletes it through stored
 * procedures on a connection handed in by its parent list. Child_Fetch fills it from a reader row.
 * Child_Insert, Child_Update and Child_DeleteSelf are the data portal's child entry points when
 * the parent list is saved. The row timestamp travels with the object: it is read on fetch,
 * returned by insert and update, and sent back on update and delete.
 */
using System;
using System.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Devart.Data.SqlServer;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;


namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentCategories : CategoriesBase<IndentCategories>
    {
        #region Id Properties

        public int IndentCategoriesId
        {
            get
            {
                return PrimaryId;
            }
        }
        #endregion

        #region Constructor

        private IndentCategories()
        { }

        #endregion

        #region Factory Methods

        internal static IndentCategories GetIndentCategories(SafeDataReader dr)
        {
            return DataPortal.FetchChild<IndentCategories>(dr);
        }


        public static IndentCategories NewIndentCategories()
        {
            return DataPortal.CreateChild<IndentCategories>();
        }

        #endregion

        #region Data Access

        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                PrimaryId = dr.GetInt32("IndentCategoriesId");
                Show = dr.GetString("Show");
                Value = dr.GetString("Value");
                ColorValue = dr.GetString("ColorValue");
                // The TIMESTAMP column is kept as raw bytes so it can be handed back unchanged to
                // the update and delete procedures.
                Timestamp = (byte[])dr["TIMESTAMP"];
                var usageCount = dr.GetInt32("UsageCount");
                // Any usage count other than zero marks the category as in use: 0 gives false and
                // 3 gives true. IndentCategoriesList reads this flag to refuse removal.
                IsInUse = usageCount != 0;
            }
        }

        protected void Child_Insert(SqlConnection cn)
        {
            ExecuteInsert(cn);
        }

        private void ExecuteInsert(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_IndentCategories_Insert";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("Show", SqlType.VarChar).Value = Show;
                cmd.Parameters.Add("Value", SqlType.VarChar).Value = Value;
                cmd.Parameters.Add("ColorValue", SqlType.VarChar).Value = ColorValue;
                // Timestamp and id are output parameters filled by the procedure. Both are copied
                // back after execution, which is where a new category gets its database id.
                cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("IndentCategoriesId", SqlType.Int).Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                Timestamp = (byte[])cmd.Parameters["Timestamp"].Value;
                PrimaryId = (int)cmd.Parameters["IndentCategoriesId"].Value;
            }
        }

        protected void Child_Update(SqlConnection cn)
        {
            ExecuteUpdate(cn);
        }

        private void ExecuteUpdate(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_IndentCategories_Update";
                cmd.CommandType = CommandType.StoredProcedure;
                cmd.Parameters.Add("IndentCategoriesId", SqlType.Int).Value = IndentCategoriesId;
                cmd.Parameters.Add("Show", SqlType.VarChar).Value = Show;
                cmd.Parameters.Add("Value", SqlType.VarChar).Value = Value;
                cmd.Parameters.Add("ColorValue", SqlType.VarChar).Value = ColorValue;
                cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = Timestamp;
                // The old timestamp goes in and a new one comes out. Both the timestamp and the id
                // are then replaced by what the procedure returns, so the object holds the values
                // written by this update.
                cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = ParameterDirection.Output;
                cmd.Parameters.Add("NewIndentCategoriesId", SqlType.Int).Direction = ParameterDirection.Output;
                cmd.ExecuteNonQuery();
                Timestamp = (byte[])cmd.Parameters["NewTimestamp"].Value;
                PrimaryId = (int)cmd.Parameters["NewIndentCategoriesId"].Value;
            }
        }

        protected void Child_DeleteSelf(SqlConnection cn)
        {
            ExecuteDelete(cn);
        }

        private void ExecuteDelete(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_IndentCategories_Delete";
                cmd.CommandType = CommandType.StoredProcedure;
                // The stored timestamp is passed along with the id.
                cmd.Parameters.AddWithValue("IndentCategoriesId", PrimaryId);
                cmd.Parameters.AddWithValue("Timestamp", Timestamp);
                cmd.ExecuteNonQuery();
            }
        }

        #endregion
    }
}
