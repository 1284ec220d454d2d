/*
 * Represents one size assigned to an article combination and stores it in the
 * ArticleCombinationSize table. FetchItem loads its values by position from a data reader. New
 * rows are inserted with the id of the owning combination, taken from the parent list. Removed
 * rows are deleted by their own id.
 */
using System;
using System.IO;
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleCombinationSizeItem : BusinessBase<ArticleCombinationSizeItem>
    {
        /// <summary>
        /// PrimaryId is the database identity, filled from the reader or from SCOPE_IDENTITY after
        /// an insert.
        /// </summary>
        static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty(p => p.PrimaryId);
        public long PrimaryId
        {
            get { return GetProperty(PrimaryIdProperty); }
            set { SetProperty(PrimaryIdProperty, value); }
        }

        static readonly PropertyInfo<long> ArticleCombinationIdProperty = RegisterProperty(p => p.ArticleCombinationId);
        public long ArticleCombinationId
        {
            get { return GetProperty(ArticleCombinationIdProperty); }
            set { SetProperty(ArticleCombinationIdProperty, value); }
        }

        static readonly PropertyInfo<long> SizeIdProperty = RegisterProperty(p => p.SizeId);
        public long SizeId
        {
            get { return GetProperty(SizeIdProperty); }
            set { SetProperty(SizeIdProperty, value); }
        }

        #region Data Access

        private void Child_Fetch(SafeDataReader reader)
        {
            // Columns are read by position, so the query feeding the reader must return the row
            // id, the combination id and the size id in that order.
            LoadProperty(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty(ArticleCombinationIdProperty, reader.GetInt64(1));
            LoadProperty(SizeIdProperty, reader.GetInt64(2));
        }

        private void Child_Insert()
        {
            // The combination id comes from the list's owning combination rather than from
            // ArticleCombinationId, so that combination must already have its stored id when sizes
            // are inserted. A parent of any other type raises InvalidDataException.
            var parent = Parent as ArticleCombinationSizeList;
            if (parent == null)
                throw new InvalidDataException("Parent is not ArticleCombinationSizeList");

            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandText = @"
INSERT INTO [ArticleCombinationSize]
        ( [ArticleCombinationId] ,
          [SizeId]
        )
VALUES  ( @ArticleCombinationId , -- ArticleCombinationId - bigint
          @SizeId -- SizeId - bigint
        );
SELECT SCOPE_IDENTITY()";
                cmd.Parameters.Add("ArticleCombinationId", SqlType.BigInt).Value = parent.MyParent.PrimaryId;
                cmd.Parameters.Add("SizeId", SqlType.BigInt).Value  = ReadProperty(SizeIdProperty);
                // SCOPE_IDENTITY returns the new identity as a decimal, hence the conversion.
                // LoadProperty stores it without running business rules.
                LoadProperty(PrimaryIdProperty, Convert.ToInt64(cmd.ExecuteScalar()));
            }
        }

        private void Child_DeleteSelf()
        {
            using (var cm = Database.GetConnectionManager())
            using (var cmd = cm.CreateCommand())
            {
                cmd.CommandText = @"
DELETE FROM [ArticleCombinationSize] WHERE [ArticleCombinationSize].[ArticleCombinationSizeId] = @PrimaryId";
                // Deletion matches only on the stored id, so an item that was never inserted
                // matches no row.
                cmd.Parameters.Add("PrimaryId", SqlType.BigInt).Value = ReadProperty(PrimaryIdProperty);
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// Builds one item from the reader's current row through the child data portal, which calls
        /// Child_Fetch.
        /// </summary>
        internal static ArticleCombinationSizeItem FetchItem(SafeDataReader reader)
        {
            return DataPortal.FetchChild<ArticleCombinationSizeItem>(reader);
        }
        #endregion
    }
}
