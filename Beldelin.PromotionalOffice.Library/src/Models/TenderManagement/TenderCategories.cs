/*
 * Represents one tender category with its display text, value and colour value. It is loaded from
 * a row, or created empty, and written through three stored procedures. The CSLA child data portal
 * calls Child_Insert, Child_Update or Child_DeleteSelf with the parent's open connection. Each
 * insert and update reads back the id and Timestamp that the procedure returns. The next update or
 * delete then sends the latest values.
 */
using System;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Devart.Data.SqlServer;

namespace Beldelin.PromotionalOffice.Library.Models.TenderManagement
{
    /// <summary>
    /// Entspricht der Klasse "IndentCategories"
    /// </summary>
    [Serializable]
    public class TenderCategories : CategoriesBase<TenderCategories>
    {
        #region Business Methods

        /// <summary>
        /// The id is an int here, unlike the long ids of the other tender children.
        /// </summary>
        public int TenderCategoriesId { get { return PrimaryId; } }

        #endregion
        #region Factory Methods

        private TenderCategories()
        {
            /* require use of factory methods */
        }

        /// <summary>
        /// Liefert ein komplett geladenes Tender Kategorien-Objekt.
        /// </summary>
        /// <param name="dr">Der SafeDataReader</param>
        internal static TenderCategories GetTenderCategories(SafeDataReader dr)
        {
            // Goes through the CSLA child fetch path, which calls Child_Fetch with the reader.
            return DataPortal.FetchChild<TenderCategories>(dr);
        }

        /// <summary>
        /// Erstellt ein neues, leeres Obejkt.
        /// </summary>
        /// <returns>Die "TenderCategories" Klasse</returns>
        [RunLocal]
        public static TenderCategories NewTenderCategories()
        {
            return DataPortal.CreateChild<TenderCategories>();
        }
        #endregion
        #region Data Access

        /// <summary>
        /// Ruft die Tender Kategorie mit Hilfe eines SafeDataReaders ab.
        /// </summary>
        /// <param name="dr">Der SafeDataReader</param>
        protected void Child_Fetch(SafeDataReader dr)
        {
            FetchObject(dr);
        }

        private void FetchObject(SafeDataReader dr)
        {
            using (BypassPropertyChecks)
            {
                // Property checks are bypassed, so loading fires no rules.
                PrimaryId = dr.GetInt32("TenderCategoriesId");
                Show = dr.GetString("Show");
                Value = dr.GetString("Value");
                ColorValue = dr.GetString("ColorValue");
                // The timestamp column is read through the raw indexer and cast to a byte array.
                // The stored value is sent back with each update and delete.
                Timestamp = (byte[])dr["TIMESTAMP"];
                var usagecount = dr.GetInt32("UsageCount");
                // A non-zero count marks the category as in use. For example, a UsageCount of 3
                // gives true and 0 gives false, and the list refuses to remove in-use items.
                IsInUse = usagecount != 0;
            }
        }

        /// <summary>
        /// Speichert eine durch "IndentCategories" vorgegebene Struktur.
        /// </summary>
        protected void Child_Insert(SqlConnection cn)
        {
            ExecuteInsert(cn);
        }

        private void ExecuteInsert(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_TenderCategories_Insert";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add("Show", SqlType.VarChar).Value = Show;
                cmd.Parameters.Add("Value", SqlType.VarChar).Value = Value;
                cmd.Parameters.Add("ColorValue", SqlType.VarChar).Value = ColorValue;
                // Both Timestamp and TenderCategoriesId are output parameters. The new row's
                // values are copied into the object after the call.
                cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("TenderCategoriesId", SqlType.Int).Direction = System.Data.ParameterDirection.Output;

                cmd.ExecuteNonQuery();
                Timestamp = (byte[])(cmd.Parameters["Timestamp"].Value);
                // The returned id becomes PrimaryId, so a later update targets this row.
                PrimaryId = (int)(cmd.Parameters["TenderCategoriesId"].Value);
                
            }
        }

        /// <summary>
        /// Updated eine durch "IndentCategories" vorgegebene Struktur.
        /// </summary>
        protected void Child_Update(SqlConnection cn)
        {
            ExecuteUpdate(cn);
        }
        
        private void ExecuteUpdate(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_TenderCategories_Update";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                cmd.Parameters.Add("TenderCategoriesId", SqlType.Int).Value = TenderCategoriesId;
                cmd.Parameters.Add("Show", SqlType.VarChar).Value = Show;
                cmd.Parameters.Add("Value", SqlType.VarChar).Value = Value;
                cmd.Parameters.Add("ColorValue", SqlType.VarChar).Value = ColorValue;
                // The current Timestamp is sent together with the id.
                cmd.Parameters.Add("Timestamp", SqlType.Timestamp).Value = Timestamp;
                cmd.Parameters.Add("NewTimestamp", SqlType.Timestamp).Direction = System.Data.ParameterDirection.Output;
                cmd.Parameters.Add("NewTenderCategoriesId", SqlType.Int).Direction = System.Data.ParameterDirection.Output;
                
                cmd.ExecuteNonQuery();
                // The procedure returns a new timestamp and id, and these replace the stored
                // values so that the next save sends them.
                Timestamp = (byte[])(cmd.Parameters["NewTimestamp"].Value);
                PrimaryId = (int)(cmd.Parameters["NewTenderCategoriesId"].Value);
            }
        }
        
        /// <summary>
        /// Delete eine durch "IndentCategories" vorgegebene Struktur.
        /// </summary>
        protected void Child_DeleteSelf(SqlConnection cn)
        {
            ExecuteDelete(cn);
        }

        private void ExecuteDelete(SqlConnection cn)
        {
            using (var cmd = cn.CreateCommand())
            {
                cmd.CommandText = "CSLA_TenderCategories_Delete";
                cmd.CommandType = System.Data.CommandType.StoredProcedure;
                // Sends the id and the last known Timestamp with no output parameters.
                cmd.Parameters.AddWithValue("TenderCategoriesId", PrimaryId);
                cmd.Parameters.AddWithValue("Timestamp", Timestamp);
                cmd.ExecuteNonQuery();
            }
        }
        #endregion
    }
}
