/*
 * Builds the customer main-data export: one CustomerExportMainDataItem per row of
 * CustomerExportView that passes the export options, then enriches those items with text gathered
 * from link tables and lookup lists. After the view query, each enrichment step reads a whole link
 * table, groups the linked ids or display texts per customer id or per contact person id into a
 * comma-separated string, and copies it onto the matching items; groups whose key matches no item
 * are dropped. Every step walks _result, so all of them must run after the view query has filled
 * it, and all share the one connection manager opened in DataPortal_Execute. Execute runs the
 * command through the CSLA data portal on the client and directly elsewhere.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.DialogModels.CustomerExportModel;
using Beldelin.PromotionalOffice.Library.Models.PersonManagement;
using Beldelin.PromotionalOffice.Library.TableEnums;
using Beldelin.PromotionalOffice.Common;

namespace Beldelin.PromotionalOffice.Library.Commands.Factories
{
    /// <summary>
    /// Only Execute creates instances, because the constructor is private; the command carries the
    /// export options to wherever the data portal runs it and brings the filled item list back.
    /// </summary>
    [Serializable]
    class CustomerExportFactoryGetCustomerMainDataCommand : CommandBase<CustomerExportFactoryGetCustomerMainDataCommand>
    {
        /// <summary>
        /// Set once in the constructor and read only to build the view filter.
        /// </summary>
        private readonly CustomerExportFactory.CustomerExportOptions _options;
        /// <summary>
        /// Filled by the view query in DataPortal_Execute; each enrichment step only updates items
        /// already in this list and never adds new ones.
        /// </summary>
        private List<CustomerExportMainDataItem> _result;

        private CustomerExportFactoryGetCustomerMainDataCommand(CustomerExportFactory.CustomerExportOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// The view query has to come first because every later step iterates _result; each step
        /// writes a different item property, so no step overwrites another's value.
        /// </summary>
        protected override void DataPortal_Execute()
        {
            _result = new List<CustomerExportMainDataItem>();

            using (var manager = Database.GetConnectionManager())
            {
                using (var command = manager.CreateCommand())
                {
                    // Fixed conditions are joined with AND; an empty builder means no WHERE
                    // clause, so every view row is exported.
                    var conds = new StringBuilder();

                    if (_options.OnlyMainContactPerson)
                    {
                        conds.AppendLine("[CustomerExportView].[ContactPersonIsMain] = 1");
                    }

                    if (_options.ShowOnlyActiveCustomer)
                    {
                        if (conds.Length != 0)
                            conds.AppendLine("AND");

                        conds.AppendLine("[CustomerExportView].[IsActive] = 1");
                    }

                    var sqlMainData = new StringBuilder("SELECT * FROM [CustomerExportView]");

                    if (conds.Length != 0)
                    {
                        sqlMainData.AppendFormat(" WHERE {0}", conds);
                    }

                    // SELECT * leaves the column set to the view, so
                    // CustomerExportMainDataItem.GetItem depends on the view definition rather
                    // than on a column list here.
                    command.CommandText = sqlMainData.ToString();
                    command.CommandType = CommandType.Text;

                    // Each view row becomes one item, so a customer appearing in several rows
                    // yields several items, and every customer-keyed step writes the same text to
                    // all of them.
                    using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                    {
                        while (data.Read())
                        {
                            _result.Add(CustomerExportMainDataItem.GetItem(data));
                        }
                    }
                }

                // Each Add step runs its own query on the same connection after the view reader
                // above has been disposed, then writes one property on the matching items.
                AddCustomerSigns(manager);

                AddCustomerSecondarySigns(manager);

                AddAdditionalMailingSigns(manager);

                AddSecondaryMailingSigns(manager);

                // Branch ids are joined as raw ids, unlike payment modes, delivery terms, dispatch
                // types and mailing signs, which are turned into display texts from lookup lists.
                AddBranchs(manager);

                #region Combine PaymentModes
                {
                    // Lookup list used to turn payment mode ids into their Show text; link rows
                    // whose id is not in the list are skipped.
                    var paymentModes = Beldelin.PromotionalOffice.Library.Models.PersonManagement.PaymentModeList.GetList(PrimaryReferenceType.Customer);
                    {
                        // Maps customer id to the accumulated display texts; for example, two
                        // links for customer 12 to modes shown as A and B give "A, B", in the
                        // order the reader returns the rows.
                        var paymentModesByCustomer = new Dictionary<long, string>();
                        {
                            using (var command = manager.CreateCommand())
                            {
                                // The query filters out rows without a CustomerId, so no link row
                                // is grouped under customer id 0 by SafeDataReader's null default.
                                command.CommandText = "SELECT * FROM [LinkPaymentMode] WHERE CustomerId IS NOT NULL";
                                command.CommandType = CommandType.Text;

                                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                                {
                                    while (data.Read())
                                    {
                                        // Get relation mapping
                                        long customerId = data.GetInt64("CustomerId");
                                        // Both ids are read by column name, so the column order of
                                        // LinkPaymentMode does not matter.
                                        long paymentModeId = data.GetInt64("PaymentModeId");

                                        // Get payment mode
                                        var paymentMode = paymentModes.GetItem(paymentModeId);

                                        // Check payment mode
                                        if (paymentMode != null)
                                        {
                                            if (paymentModesByCustomer.ContainsKey(customerId))
                                            {
                                                paymentModesByCustomer[customerId] += String.Format(", {0}", paymentMode.Show);
                                            }
                                            else
                                            {
                                                paymentModesByCustomer.Add(customerId, paymentMode.Show);
                                            }
                                        }
                                    }
                                }
                            }

                            // Add payment modes to items
                            foreach (var resultItem in _result)
                            {
                                // Customers without any payment mode link keep whatever GetItem
                                // set for PaymentModes.
                                if (paymentModesByCustomer.ContainsKey(resultItem.CustomerId))
                                {
                                    resultItem.PaymentModes = paymentModesByCustomer[resultItem.CustomerId];
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Combine DeliveryTerm
                {
                    // Delivery terms need no extra query: the id already sits on each item from
                    // the view, and only its Show text is looked up here.
                    var deliveryTerms = Beldelin.PromotionalOffice.Library.Models.PersonManagement.DeliveryTermList.GetList();
                    {
                        // Add delivery terms
                        foreach (var item in _result)
                        {
                            // A null id, or an id missing from the lookup list, leaves
                            // DeliveryTerms unchanged.
                            if (item.DeliveryTermId != null)
                            {
                                // Get delivery term
                                var deliveryTerm = deliveryTerms.GetItem(item.DeliveryTermId.Value);
                                if (deliveryTerm != null)
                                {
                                    item.DeliveryTerms = deliveryTerm.Show;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Combine DispatchType
                {
                    var dispatchTypes = Beldelin.PromotionalOffice.Library.Models.PersonManagement.DispatchTypeList.GetList();
                    {
                        // Add dispatch type
                        foreach (var item in _result)
                        {
                            // Same lookup pattern as delivery terms: a null id or an id unknown to
                            // the list leaves DispatchTypes untouched.
                            if (item.DispatchTypeId != null)
                            {
                                // Get dispatch type
                                var dispatchType = dispatchTypes.GetItem(item.DispatchTypeId.Value);
                                if (dispatchType != null)
                                {
                                    item.DispatchTypes = dispatchType.Show;
                                }
                            }
                        }
                    }
                }
                #endregion

                #region Combine MailingSigns
                {
                    // Mailing signs are keyed by contact person, not by customer, so every item
                    // that shares a ContactPersonId gets the same text.
                    var mailingSigns = Beldelin.PromotionalOffice.Library.Models.PersonManagement.MailingSignList.GetList(PrimaryReferenceType.Customer);
                    {
                        // Keyed by contact person id; built from the link table and the lookup
                        // list in one pass.
                        var mailingSignsByContactPerson = new Dictionary<long, string>();

                        using (var command = manager.CreateCommand())
                        {
                            // Only link rows with this PrimaryReferenceTypeId are read; in them
                            // TargetId holds the contact person id and SourceId the mailing sign
                            // id, as read below.
                            command.CommandText = "SELECT * FROM [LinkMailingSign] WHERE [PrimaryReferenceTypeId] = 4";
                            command.CommandType = CommandType.Text;
                            using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                            {
                                while (data.Read())
                                {
                                    // The column names come from the LinkSignColumns enum member
                                    // names.
                                    long contactPersonId = data.GetInt64(LinkSignColumns.TargetId.ToString());
                                    long mailingSignId = data.GetInt64(LinkSignColumns.SourceId.ToString());

                                    // Get mailingsign
                                    var mailingSign = mailingSigns.GetItem(mailingSignId);
                                    // Sign ids unknown to the lookup list are dropped, so a
                                    // contact person whose links are all unknown gets no entry.
                                    if (mailingSign != null)
                                    {
                                        if (mailingSignsByContactPerson.ContainsKey(contactPersonId))
                                        {
                                            mailingSignsByContactPerson[contactPersonId] += String.Format(", {0}", mailingSign.Show);
                                        }
                                        else
                                        {
                                            mailingSignsByContactPerson.Add(contactPersonId, mailingSign.Show);
                                        }
                                    }
                                }
                            }
                        }

                        // Add mailing sign to the items
                        foreach (var item in _result)
                        {
                            // Items whose contact person has no usable link keep their
                            // MailingSigns value unchanged.
                            if (mailingSignsByContactPerson.ContainsKey(item.ContactPersonId))
                            {
                                item.MailingSigns = mailingSignsByContactPerson[item.ContactPersonId];
                            }
                        }

                        // These two run inside the mailing sign region but depend only on _result
                        // and the connection, just like the earlier Add steps.
                        AddPriceGroupSigns(manager);
                        AddCustomerSelectableInfos(manager);
                    }
                }
                #endregion
            }
        }

        /// <summary>
        /// Groups the sign ids of every customer in LinkCustomerCustomerSign into one string per
        /// customer and stores it in AssignedCustomerSigns. The table is read in full, not limited
        /// to exported customers; entries for customers not in _result are never used.
        /// </summary>
        private void AddCustomerSigns(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [CustomerId], [CustomerSignId] FROM [LinkCustomerCustomerSign]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var customerId = data.GetInt64(0);
                        var signId = data.GetInt64(1);

                        // Accumulates ids in reader order: rows (7, 3) then (7, 9) give "3, 9" for
                        // customer 7, and a duplicated link row repeats the id, as in "3, 3".
                        if (signs.ContainsKey(customerId))
                        {
                            signs[customerId] += String.Format(", {0}", signId);
                        }
                        else
                        {
                            // Culture-invariant formatting, so the first id appears as plain
                            // digits.
                            signs.Add(customerId, signId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            // Only items with at least one link get a value; the others keep what GetItem gave
            // them.
            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.CustomerId))
                {
                    item.AssignedCustomerSigns = signs[item.CustomerId];
                }
            }
        }

        /// <summary>
        /// Same grouping as AddCustomerSigns, over LinkSecondaryCustomerSign, filling
        /// AssignedSecondaryCustomerSigns.
        /// </summary>
        private void AddCustomerSecondarySigns(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [CustomerId], [SecondaryCustomerSignId] FROM [LinkSecondaryCustomerSign]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var customerId = data.GetInt64(0);
                        var signId = data.GetInt64(1);

                        if (signs.ContainsKey(customerId))
                        {
                            signs[customerId] += String.Format(", {0}", signId);
                        }
                        else
                        {
                            signs.Add(customerId, signId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.CustomerId))
                {
                    item.AssignedSecondaryCustomerSigns = signs[item.CustomerId];
                }
            }
        }

        /// <summary>
        /// Same grouping over Customer_PriceGroupSign, filling AssignedPriceGroupSigns; it is
        /// called from the mailing sign region at the end of DataPortal_Execute.
        /// </summary>
        private void AddPriceGroupSigns(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [CustomerId], [PriceGroupSignId] FROM [Customer_PriceGroupSign]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var customerId = data.GetInt64(0);
                        var priceGroupSignId = data.GetInt64(1);

                        if (signs.ContainsKey(customerId))
                        {
                            signs[customerId] += String.Format(", {0}", priceGroupSignId);
                        }
                        else
                        {
                            signs.Add(customerId, priceGroupSignId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.CustomerId))
                {
                    item.AssignedPriceGroupSigns = signs[item.CustomerId];
                }
            }
        }


        /// <summary>
        /// Same grouping over LinkCustomerSelectableInfo, filling AssignedCustomerSelectableInfos
        /// with the selectable info ids per customer; this step runs last.
        /// </summary>
        private void AddCustomerSelectableInfos(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [CustomerId], [CustomerSelectableInfoId] FROM [LinkCustomerSelectableInfo]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var customerId = data.GetInt64(0);
                        var signId = data.GetInt64(1);

                        if (signs.ContainsKey(customerId))
                        {
                            signs[customerId] += String.Format(", {0}", signId);
                        }
                        else
                        {
                            signs.Add(customerId, signId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.CustomerId))
                {
                    item.AssignedCustomerSelectableInfos = signs[item.CustomerId];
                }
            }
        }

        /// <summary>
        /// Same grouping over LinkCustomerBranch, joining the branch ids per customer into
        /// AssignedBranchs.
        /// </summary>
        private void AddBranchs(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [CustomerId], [BranchId] FROM [LinkCustomerBranch]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var customerId = data.GetInt64(0);
                        var branchId = data.GetInt64(1);

                        if (signs.ContainsKey(customerId))
                        {
                            signs[customerId] += String.Format(", {0}", branchId);
                        }
                        else
                        {
                            signs.Add(customerId, branchId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.CustomerId))
                {
                    item.AssignedBranchs = signs[item.CustomerId];
                }
            }
        }

        /// <summary>
        /// Like AddCustomerSigns but keyed by ContactPersonId: ids from
        /// LinkContactPersonToSecondaryMailingSign are joined per contact person and written to
        /// every item with that contact person.
        /// </summary>
        private void AddSecondaryMailingSigns(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [ContactPersonId], [SecondaryMailingSignId] FROM [LinkContactPersonToSecondaryMailingSign]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var contactPersonId = data.GetInt64(0);
                        var signId = data.GetInt64(1);

                        if (signs.ContainsKey(contactPersonId))
                        {
                            signs[contactPersonId] += String.Format(", {0}", signId);
                        }
                        else
                        {
                            signs.Add(contactPersonId, signId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.ContactPersonId))
                {
                    item.AssignedSecondaryMailingSigns = signs[item.ContactPersonId];
                }
            }
        }

        /// <summary>
        /// Same contact-person grouping as AddSecondaryMailingSigns, over
        /// LinkContactPersonToAdditionalMailingSign, filling AssignedAdditionalMailingSigns.
        /// </summary>
        private void AddAdditionalMailingSigns(ConnectionManager<Devart.Data.SqlServer.SqlConnection> manager)
        {
            var signs = new Dictionary<long, string>();

            using (var command = manager.CreateCommand())
            {
                command.CommandText = "SELECT [ContactPersonId], [AdditionalMailingSignId] FROM [LinkContactPersonToAdditionalMailingSign]";
                command.CommandType = CommandType.Text;

                using (var data = new Csla.Data.SafeDataReader(command.ExecuteReader()))
                {
                    while (data.Read())
                    {
                        var contactPersonId = data.GetInt64(0);
                        var signId = data.GetInt64(1);

                        if (signs.ContainsKey(contactPersonId))
                        {
                            signs[contactPersonId] += String.Format(", {0}", signId);
                        }
                        else
                        {
                            signs.Add(contactPersonId, signId.ToString(System.Globalization.CultureInfo.InvariantCulture));
                        }
                    }
                }
            }

            foreach (var item in _result)
            {
                if (signs.ContainsKey(item.ContactPersonId))
                {
                    item.AssignedAdditionalMailingSigns = signs[item.ContactPersonId];
                }
            }
        }

        /// <summary>
        /// On the client the command travels through the data portal and the list is read from the
        /// returned command instance; elsewhere DataPortal_Execute runs in this process.
        /// </summary>
        public static List<CustomerExportMainDataItem> Execute(CustomerExportFactory.CustomerExportOptions options)
        {
            var cmd = new CustomerExportFactoryGetCustomerMainDataCommand(options);

            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Surfaces the exception thrown inside DataPortal_Execute instead of the
                    // portal's wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            // Returns an empty list, not null, when no view row matches.
            return cmd._result;
        }
    }
}
