/*
 * An editable list of every row in the Webshop table that allows adding, editing and removing. As
 * a DynamicBindingListBase, it saves each item separately rather than all at once. Fetch runs a
 * single SELECT and builds every item from the shared reader through Webshop.Load.
 */
using System;
using System.Data.SqlTypes;
using Csla;
using Csla.Core;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;

namespace Beldelin.PromotionalOffice.Library.Models
{
    [Serializable]
    public class WebshopEditableCollection : DynamicBindingListBase<Webshop>
    {
        private WebshopEditableCollection()
        {
            AllowEdit = true;
            AllowNew = true;
            AllowRemove = true;

        }

        /// <summary>
        /// A new row is created through the parameterless CreateNew, so it receives a negative
        /// temporary id.
        /// </summary>
        protected override object AddNewCore()
        {
            Webshop item = Webshop.CreateNew();
            Add(item);
            return item;
        }

        private void DataPortal_Fetch()
        {
            using (var ctx = Database.GetConnectionManager())
            {
                using (var cmd = ctx.CreateCommand())
                {
                    cmd.CommandText = "SELECT [WebshopId]      ,[WebshopName]      ,[Username]      ,[Password]      ,[ServiceUrl]      ,[ArticleExportTargetId]      ,[Timestamp]  FROM [dbo].[Webshop]";

                    // SequentialAccess requires columns to be read in ascending order, which
                    // Webshop's reader fetch does, from 0 to 6.
                    var reader = cmd.ExecuteSafeReader(System.Data.CommandBehavior.SequentialAccess);
                    while (reader.Read())
                    {
                        Add(Library.Models.Webshop.Load(reader));
                    }
                }
            }
        }

        public static WebshopEditableCollection GetWebshopEditableCollection()
        {
            return DataPortal.Fetch<WebshopEditableCollection>();
        }
    }
}
