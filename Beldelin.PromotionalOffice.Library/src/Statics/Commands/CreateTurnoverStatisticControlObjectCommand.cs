/*
 * Gathers turnover and open-business figures from six result sets of one batched SQL text into a
 * TurnoverStatisticControlObject. Execute routes the run through the CSLA data portal on the
 * client, or calls DataPortal_Execute directly elsewhere, then returns the object held in result.
 * DataPortal_Execute reads the first set row by row into TurnOverList and each later set as a
 * single aggregate row.
 */
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library.Models.Base;
using Beldelin.PromotionalOffice.Library.Statics;
using System;

namespace Beldelin.PromotionalOffice.Library.Statics.Commands
{
    using Csla;
    using Csla.Security;
    using Devart.Data.SqlServer;

    [ Serializable ]
    internal class CreateTurnoverStatisticControlObjectCommand : POCommandBase<CreateTurnoverStatisticControlObjectCommand>
    {
        /// <summary>
        /// Created and filled by DataPortal_Execute. Execute returns it after the portal hands back
        /// the executed command.
        /// </summary>
        TurnoverStatisticControlObject result;

        protected override void DataPortal_Execute()
        {
            this.result = new TurnoverStatisticControlObject();

            using (var connectionManager = Database.GetConnectionManager())
            {
                using(var cmd = connectionManager.CreateCommand())
                {
                    cmd.CommandType = System.Data.CommandType.Text;
                    // Set one groups TurnoverData by year and month of DateInsert, source type,
                    // the customer's agent user and the row's own agent, and sums buying and
                    // selling prices. Sets two to four sum over tenders or indents that have no
                    // successor and are neither deleted nor closed. The indent remainder,
                    // SellingPrice minus CalculatedSellingPrice, is split by whether
                    // IndentDeliveredPositionStateId equals 9. Set five counts such tenders and
                    // the linked indents outside category 2, because COUNT skips the nulls left by
                    // the outer join: 3 tenders with one linked indent give 3 and 1. Set six
                    // counts deleted tenders that have a link row.
                    cmd.CommandText = 
@"
-- Umsatzitems
SELECT 
	DATEPART(YEAR, [TurnoverData].[DateInsert]),
	DATEPART(MONTH, [TurnoverData].[DateInsert]),
	[dbo].[TurnoverData].[TurnoverSourceTypeId],
	SUM([dbo].[TurnoverData].[BuyingPrice]),
	SUM([dbo].[TurnoverData].[SellingPrice]),
	[Customer].[AgentUserId],
	[TurnoverData].[AgentId]
FROM 
	[dbo].[TurnoverData]
	LEFT OUTER JOIN [Customer] ON [TurnoverData].[CustomerId] = [Customer].[CustomerId]
GROUP BY
	DATEPART(YEAR, [TurnoverData].[DateInsert]),
	DATEPART(MONTH, [TurnoverData].[DateInsert]),
	[dbo].[TurnoverData].[TurnoverSourceTypeId],
	[Customer].[AgentUserId],
	[TurnoverData].[AgentId]

-- angebotswert und erwarteter Angebotswert aller offenen Angebote
SELECT 
    SUM([Tender].[SellingPrice]), 
    SUM([Tender].[ExpectedIndentValue]) 
FROM 
    [Tender]
WHERE
    [Tender].[TenderSuccessor] = 0
    AND
    [Tender].[IsDeleted] = 0
    AND
    [Tender].[IsClosed] = 0

-- Noch zu Zahlender Auftragswert der noch garnicht gelieferten Aufträge
SELECT 
    SUM([Indent].[SellingPrice] - [Indent].[CalculatedSellingPrice])
FROM 
    [Indent]
WHERE
    [Indent].[IndentSuccessor] = 0
    AND
    [Indent].[IsDeleted] = 0
    AND
    [Indent].[IndentDeliveredPositionStateId] = 9
    AND
    [Indent].[IsClosed] = 0

-- Noch zu Zahlender Auftragswert der Aufträge, bei denen bereits etwas geliefert wurde
SELECT 
    SUM([Indent].[SellingPrice] - [Indent].[CalculatedSellingPrice])
FROM 
    [Indent]
WHERE
    [Indent].[IndentSuccessor] = 0
    AND
    [Indent].[IsDeleted] = 0
    AND
    [Indent].[IndentDeliveredPositionStateId] != 9
    AND
    [Indent].[IsClosed] = 0

-- nicht gelöschte Angebote, die in aufträge gewandelt wurden
SELECT 
    Count([Tender].[TenderId]), count([Indent].[IndentId])
FROM 
    [Tender]
    LEFT OUTER JOIN [TenderToChangeIndent]
        ON 
            [Tender].[TenderId] = [TenderToChangeIndent].[TenderId]
    LEFT OUTER JOIN [Indent]
        ON [TenderToChangeIndent].[IndentId] = [Indent].[IndentId] AND [Indent].[IndentCategoriesId] != 2
WHERE
        [Tender].[TenderSuccessor] = 0
    AND
        [Tender].[IsDeleted] = 0

-- gelöschte angebote, die in Aufträge gewandelt wurden
SELECT 
    count(*)
FROM 
    [Tender]
    INNER JOIN [TenderToChangeIndent]
        ON [Tender].[TenderId] = [TenderToChangeIndent].[TenderId]
WHERE
        [Tender].[TenderSuccessor] = 0
    AND
        [Tender].[IsDeleted] = 1
";

                    using(var reader = cmd.ExecuteSafeReader())
                    {
                        // The first set can have any number of rows, one per group, and each row
                        // becomes a sub item built from the current reader position.
                        while (reader.Read())
                        {
                            this.result.TurnOverList.Add(TurnoverStatisticControlSubItem.Create(reader));
                        }

                        // Each later set is an aggregate without GROUP BY, so it yields exactly
                        // one row. NextResult moves to that set and Read positions on its row, and
                        // these reads must stay in the order of the SQL statements.
                        reader.NextResult(); reader.Read();
                        this.result.TotalSellingPriceOfOpenTenders = reader.GetDecimal(0);
                        this.result.TotalExpectedIndentValueOfOpenTenders = reader.GetDecimal(1);

                        reader.NextResult(); reader.Read();
                        this.result.OpenAmountOfIndentsWithouDelivery = reader.GetDecimal(0);

                        reader.NextResult(); reader.Read();
                        this.result.OpenAmountOfIndentsWithDelivery = reader.GetDecimal(0);

                        reader.NextResult(); reader.Read();
                        this.result.TotalNotDeletedTenders = reader.GetInt32(0);
                        this.result.TotalNotDeletedTendersChangedToIndent = reader.GetInt32(1);

                        reader.NextResult(); reader.Read();
                        this.result.TotalNotDeletedTenders += reader.GetInt32(0);
                        this.result.TotalNotDeletedTendersChangedToIndent += reader.GetInt32(0);
                    }
                }
            }
        }

        public static TurnoverStatisticControlObject Execute()
        {
            var cmd = new CreateTurnoverStatisticControlObjectCommand();
            if (ApplicationContext.LogicalExecutionLocation == ApplicationContext.LogicalExecutionLocations.Client)
            {
                try
                {
                    // The returned command carries result, so it replaces the local instance.
                    cmd = DataPortal.Execute(cmd);
                }
                catch (DataPortalException ex)
                {
                    // Rethrows the exception raised inside DataPortal_Execute instead of the
                    // portal's wrapper.
                    throw ex.BusinessException;
                }
            }
            else
            {
                cmd.DataPortal_Execute();
            }

            return cmd.result;
        }
    }
}
