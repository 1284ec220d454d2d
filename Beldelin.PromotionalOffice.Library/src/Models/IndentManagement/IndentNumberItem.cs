/*
 * Holds one link between an indent and an invoice. Fetched rows come from the
 * LinkIndentInvoiceView columns, and new links are written through the LinkIndentInvoice insert
 * command with the parent invoice's key. The indent number is kept as a prefix, a numeric part and
 * a suffix, which the IndentNumber property joins. Insertion runs PrepareInsert, then the command,
 * then PostInsert, which copies the key returned in the output parameter into PrimaryId.
 */
using Csla;
using Csla.Data;
using Devart.Data.SqlServer;
using Beldelin.PromotionalOffice.Library.Helpers;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement.Queries;
using Beldelin.PromotionalOffice.Library.TableEnums;
using System;


namespace Beldelin.PromotionalOffice.Library.Models.IndentManagement
{
    [Serializable]
    public class IndentNumberItem : POChildBase<IndentNumberItem>
    {
        //Read only
        string indentNumberPrefix = string.Empty;
        //Read only
        string indentNumberSuffix = string.Empty;

        private long indentId;
        public System.Int64 IndentId
        {
            get
            {
                return indentId;
            }
            set
            {
                indentId = value;
            }
        }

        private long indentNumber;
        /// <summary>
        /// The getter joins the three parts and drops a zero number: prefix "A-", number 42 and
        /// suffix "/X" give "A-42/X", while number 0 gives "A-/X". The setter stores the whole
        /// string as the prefix and resets the other two parts, so reading back returns exactly
        /// what was set, with null turned into an empty string.
        /// </summary>
        public string IndentNumber
        {
            get
            {
                string num = indentNumber == 0 ? string.Empty : indentNumber.ToString();
                return string.Format("{0}{1}{2}",indentNumberPrefix,num, indentNumberSuffix);
            }
            set
            {
                if (value == null)
                    value = string.Empty;

                indentNumberPrefix = value;
                indentNumber = default(long);
                indentNumberSuffix = string.Empty;
            }
        }

        private SmartDate indentDate;
        public SmartDate IndentDate
        {
            get
            {
                return indentDate;
            }
            set
            {
                indentDate = value;
            }
        }

        private string indentCustomerText;
        public string IndentCustomerText
        {
            get
            {
                return indentCustomerText;
            }
            set
            {
                indentCustomerText = value;
            }
        }

        //Constructors & Factory Methods
        private IndentNumberItem()
        {
            // Every instance is marked as a child, so it is saved through its parent list rather
            // than on its own.
            CreateUniqueId();
            MarkAsChild();
        
        }

        [RunLocal]
        public static IndentNumberItem NewObject()
        {
            IndentNumberItem item = new IndentNumberItem();
            item.CreateUniqueId();
            return item;
        }

        internal static IndentNumberItem GetObject(SafeDataReader dr)
        {
            return new IndentNumberItem(dr);
        }
       protected IndentNumberItem(SafeDataReader dr)
            : base(dr)
        {
           
           
        }

        //NoSave

        protected override void FetchObject(SafeDataReader dr)
        {
            // The columns are read by name, and indentDate takes the link row's DateInsert column.
            PrimaryId = dr.GetInt64(TableEnums.LinkIndentInvoiceViewColumns.LinkIndentInvoiceId.ToString());
            indentId = dr.GetInt64(TableEnums.LinkIndentInvoiceViewColumns.IndentId.ToString());
            indentNumberPrefix = dr.GetString(TableEnums.LinkIndentInvoiceViewColumns.IndentNumberPrefix.ToString());
            indentNumber = dr.GetInt64(TableEnums.LinkIndentInvoiceViewColumns.IndentNumber.ToString());
            indentNumberSuffix = dr.GetString(TableEnums.LinkIndentInvoiceViewColumns.IndentNumberSuffix.ToString());
            indentDate = dr.GetSmartDate(TableEnums.LinkIndentInvoiceViewColumns.DateInsert.ToString());
            indentCustomerText = dr.GetString(TableEnums.LinkIndentInvoiceViewColumns.IndentCustomerText.ToString());
        }


        /// <summary>
        /// Does nothing for an unchanged item. After the insert, MarkOld clears the new and dirty
        /// flags, so a later save skips this item.
        /// </summary>
        internal void Insert(SqlConnection cn, Invoice parent)
        {
            if (!IsDirty)
                return;

            ExecuteInsert(cn, parent);
            MarkOld();
        }


        internal void ExecuteInsert(SqlConnection cn, Invoice parent)
        {
            using (var cm = cn.CreateCommand())
            {
                PrepareInsert(cm, parent);
                cm.ExecuteNonQuery();
                PostInsert(cm, parent);
            }
        }

        


        protected void PrepareInsert(SqlCommand cm, Invoice parent)
        {
            SQLLinkIndentInvoice.Insert.PrepareSqlCommand(cm);
            
            // The invoice key comes from parent, so the parent must already hold its stored
            // PrimaryId when this runs.
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentInvoice_InsertParameter.InvoiceId), parent.PrimaryId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentInvoice_InsertParameter.IndentId), indentId);
            cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentInvoice_InsertParameter.IndentCustomerText), IndentCustomerText);

            // The output parameter starts with the current temporary PrimaryId. The command
            // overwrites it with the new link key, which PostInsert reads.
            var paramPrimaryId = cm.Parameters.AddWithValue(SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentInvoice_InsertParameter.NewLinkIndentInvoiceId), PrimaryId);
            paramPrimaryId.Direction = System.Data.ParameterDirection.Output;
         
        }

        protected void PostInsert(SqlCommand cm, Invoice parent)
        {
            // Reads the output parameter by the same name used in PrepareInsert. The cast to long
            // needs the command to have set a value.
            PrimaryId = (long)cm.Parameters[SQLParams.CreateParamString(TableEnums.CSLA_LinkIndentInvoice_InsertParameter.NewLinkIndentInvoiceId)].Value;
        }

        /// <summary>
        /// Lets code in the same assembly mark the item as new again, so a later
        /// IndentNumberList.Update passes it to Insert once more.
        /// </summary>
        internal void MarkAsNew()
        {
            this.MarkNew();
        }



    }
}
