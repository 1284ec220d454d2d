/*
 * Builds the customer info report by summing discounted position prices per customer and article
 * group. GetReport splits the indent ids into batches of 10000 and runs one command per batch
 * through the CSLA data portal. For each batch, DataPortal_Execute turns the query rows into a
 * CustomerInfoList and stores it in convertedResult. GetReport then reads that list from the
 * returned command and merges it into one CustomerInfoReport, where Append adds up totals for
 * customers and groups found in more than one batch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Csla;
using Csla.Data;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.SearchModels.Indent;

namespace Beldelin.PromotionalOffice.Library.Models.PrintModels
{
	[Serializable]
	public class CreateCustomerInfoReportCommand : CommandBase<CreateCustomerInfoReportCommand>
	{
		//workaround
		//CSLA: Unable to deserialize type 'Models.PrintModels.CustomerInfoList' using the formatter used during transfer.
		//This exception is difficult to circumvent reliably, but if specified in the convertResult member field, with the SerializableAttribute also on the field,
		//the problem does not occur.
		[NotUndoable]
		private CustomerInfoList convertedResult;

		/// <summary>
		/// Comma-joined indent ids set by the constructor, for example "4,17"; DataPortal_Execute
		/// splices this text into the IN list of the query.
		/// </summary>
		private readonly string indentIdString;

		#region Constructors

		private CreateCustomerInfoReportCommand()
		{
		}

		private CreateCustomerInfoReportCommand(IEnumerable<long> indentSearchResultItems)
		{
			//convert indentIdList to string
			indentIdString = string.Join(",", indentSearchResultItems.Select(item => item.ToString()));
		}

		#endregion

        protected override void DataPortal_Execute()
        {
            CustomerInfoList result = new CustomerInfoList();
            using (var connectionManager = Database.GetConnectionManager())
            {
                // Each row is one customer and article group, with a total of price times quantity
                // over base quantity, less the discount. For example, price 5 per base 10,
                // quantity 30 and discount 0.1 give 5 * (30 / 10) * 0.9 = 13.5. The outer joins
                // keep positions whose article has no group.
                const string query = @"
SELECT 
	[Indent].[DebitorNumber],
	[Indent].[CustomerName],
	[ArticleGroup].[ArticleGroupId],
	[ArticleGroup].[Show],
	SUM
	(
		([IndentPosition].[SellingPricePosition] * ([IndentPosition].[QuantityAmount] / [IndentPosition].[SellingPriceBaseQuantityAmount])) * (1-[Indent].[DiscountValue])
	)
FROM [IndentPosition]
	INNER JOIN [Indent] ON [IndentPosition].[IndentId] = [Indent].[IndentId]
	LEFT OUTER JOIN [Article_ProductGroup] ON [IndentPosition].[ArticleId] = [Article_ProductGroup].[ArticleId]
	LEFT OUTER JOIN [ArticleGroup] ON [Article_ProductGroup].[ProductGroupId] = [ArticleGroup].[ArticleGroupId]
WHERE
	[Indent].[IndentId] IN (@param@)
GROUP BY 
	[Indent].[DebitorNumber],
	[Indent].[CustomerName],
	[ArticleGroup].[ArticleGroupId],
	[ArticleGroup].[Show]";

                using (var cmd = ConnectionManagerExtensions.CreateCommand(connectionManager))
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    cmd.CommandText = query.Replace("@param@", this.indentIdString);

                    using (var dr = new SafeDataReader(cmd.ExecuteReader()))
                    {
                        while (dr.Read())
                        {
                            CustomerInfo customerInfo;
                            long debiteurNumber = dr.GetInt64(0);
                            if (!result.Contains(debiteurNumber.ToString()))
                            {
                                customerInfo = new CustomerInfo(debiteurNumber.ToString(), dr.GetString(1));
                                result.Add(customerInfo);
                            }
                            else
                            {
                                customerInfo = result[debiteurNumber.ToString()];
                            }

                            // Groups are keyed by the Show text, not the id. Two groups with the
                            // same text for one customer merge into one entry that keeps the first
                            // row's id as Number and sums both prices.
                            string groupName = dr.GetString(3) ?? string.Empty;

                            decimal price = dr.GetDecimal(4);
                            
                            if (!customerInfo.ProductionGroupInfoList.Contains(groupName))
                            {
                                long? productGroupId = (long?)dr.GetValue(2);
                                if (productGroupId == null)
                                {
                                    // A position without an article group gets number 0.
                                    productGroupId = 0;
                                }

                                ProductGroupInfo productGroupInfo = new ProductGroupInfo(groupName);
                                productGroupInfo.Name = groupName;
                                productGroupInfo.Number = productGroupId.Value.ToString();
                                productGroupInfo.Preis = price;
                                customerInfo.ProductionGroupInfoList.Add(productGroupInfo);
                            }
                            else
                            {
                                customerInfo.ProductionGroupInfoList[groupName].Preis += price;
                            }
                        }
                    }
                }
            }
            convertedResult = result;
        }

		#region Factory Methods

		public static CustomerInfoReport GetReport(List<IndentSearchResultItem> indentList)
		{
			CustomerInfoReport customerInfoReport = new CustomerInfoReport();
			IEnumerable<long> indentIdList = indentList.Select(item => item.IndentId);
			// 25000 ids run three commands of 10000, 10000 and 5000; an empty list runs none and
			// returns an empty report.
			while (indentIdList.Any())
			{
				IEnumerable<long> partList = indentIdList.Take(10000);

				CreateCustomerInfoReportCommand command = new CreateCustomerInfoReportCommand(partList);
				// The portal returns the executed command, which may be another instance, so
				// convertedResult is read from the returned object.
				command = DataPortal.Execute<CreateCustomerInfoReportCommand>(command);
				customerInfoReport.Append(command.convertedResult);

				indentIdList = indentIdList.Skip(10000);
			}

			return customerInfoReport;
		}

		#endregion
	}
}
