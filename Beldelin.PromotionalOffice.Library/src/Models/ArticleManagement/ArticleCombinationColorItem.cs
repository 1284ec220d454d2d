/*
 * Holds one color assigned to an article combination as a CSLA child mapped to the
 * ArticleCombinationColor table. FetchItem loads a row through the data portal. On save the item
 * either inserts itself under the combination found through its parent list, reading back the new
 * identity, or deletes itself by that identity.
 */
using System;
using Csla;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models.ArticleManagement
{
    [Serializable]
    public class ArticleCombinationColorItem : BusinessBase<ArticleCombinationColorItem>
    {
        private static readonly PropertyInfo<long> PrimaryIdProperty = RegisterProperty<long>(p => p.PrimaryId);
        /// <summary>
        /// Has no public setter: its value comes only from Child_Fetch and from the identity read
        /// back in Child_Insert.
        /// </summary>
        public long PrimaryId { get { return GetProperty(PrimaryIdProperty); } }

        private static readonly PropertyInfo<long> ArticleCombinationIdProperty = RegisterProperty<long>(p => p.ArticleCombinationId);
        public long ArticleCombinationId { get { return GetProperty(ArticleCombinationIdProperty); } set { SetProperty(ArticleCombinationIdProperty, value); } }

        private static readonly PropertyInfo<long> ColorIdProperty = RegisterProperty<long>(p => p.ColorId);
        public long ColorId { get { return GetProperty(ColorIdProperty); } set { SetProperty(ColorIdProperty, value); } }



        private void Child_Fetch(Csla.Data.SafeDataReader reader)
        {
            // LoadProperty stores the values without rule checks and without marking the item
            // dirty; columns 0 to 2 are read by position.
            LoadProperty<long>(PrimaryIdProperty, reader.GetInt64(0));
            LoadProperty<long>(ArticleCombinationIdProperty, reader.GetInt64(1));
            LoadProperty<long>(ColorIdProperty, reader.GetInt64(2));
        }

        private void Child_Insert()
        {
            // Insert only works when the item sits in an ArticleCombinationColorList whose own
            // parent is an ArticleCombinationItem; that combination's PrimaryId, not this item's
            // ArticleCombinationId property, is the value stored.
            var parent = Parent as ArticleCombinationColorList;
            if (parent == null)
                throw new System.IO.InvalidDataException("Parent is not ArticleCombinationColorList");
            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.CreateCommand())
                {
                    command.CommandText = @"
INSERT INTO [ArticleCombinationColor]
        ( [ArticleCombinationId] ,
          [ColorId]
        )
VALUES  ( @ArticleCombinationId , -- ArticleCombinationId - bigint
          @ColorId -- ColorId - bigint
        );
SELECT SCOPE_IDENTITY();";
                    command.Parameters.Add("ArticleCombinationId", Devart.Data.SqlServer.SqlType.BigInt).Value = parent.MyParent.PrimaryId;
                    command.Parameters.Add("ColorId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty<long>( ColorIdProperty) ;
                    // SCOPE_IDENTITY returns the identity created by this insert as a numeric
                    // value, so it is converted to long and kept as PrimaryId for a later delete.
                    LoadProperty<long>(PrimaryIdProperty, Convert.ToInt64(command.ExecuteScalar()));
                }
            }
        }

        private void Child_DeleteSelf()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var command = ctx.CreateCommand())
                {
                    command.CommandText = @"
DELETE FROM [ArticleCombinationColor] WHERE [ArticleCombinationColor].[ArticleCombinationColorId] = @PrimaryId";
                    // Deletes by the row id loaded at fetch or read back at insert; an item that
                    // was never saved has PrimaryId 0.
                    command.Parameters.Add("PrimaryId", Devart.Data.SqlServer.SqlType.BigInt).Value = ReadProperty<long>(PrimaryIdProperty);
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Expects a reader already on a row; the data portal passes it on to Child_Fetch.
        /// </summary>
        internal static  ArticleCombinationColorItem  FetchItem(Csla.Data.SafeDataReader reader)
        {
            return DataPortal.FetchChild<ArticleCombinationColorItem>(reader);
        }
        
    }
}
