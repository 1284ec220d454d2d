/*
 * Opens a suppressing transaction scope when each message arrives and disposes it in the handlers
 * for the transport's before-commit and before-rollback events. Work done while handling the
 * message therefore runs outside the ambient transaction. The scope is kept in a thread-static
 * field, so each handling thread has its own scope. Init subscribes the three handlers and Stop
 * removes them.
 */
using System;
using System.Transactions;
using Rhino.ServiceBus;
using Rhino.ServiceBus.Impl;
using Rhino.ServiceBus.Internal;
using Rhino.ServiceBus.MessageModules;

namespace Beldelin.PromotionalOffice.ServiceBus
{
    public class TransactionalMessageModule : IMessageModule
    {
        [ThreadStatic]
        private static TransactionScope transactionScope;

        public void Init(ITransport transport, IServiceBus bus)
        {
            transport.MessageArrived += transport_MessageArrived;
            transport.BeforeMessageTransactionCommit += transport_BeforeMessageTransactionCommit;
            transport.BeforeMessageTransactionRollback += transport_BeforeMessageTransactionRollback;
        }

        private bool transport_MessageArrived(CurrentMessageInformation arg)
        {
            // While this scope is active, Transaction.Current is null, so resources opened during
            // handling do not enlist in the transport's transaction.
            transactionScope = new TransactionScope(TransactionScopeOption.Suppress);
            return true;
        }



        public void Stop(ITransport transport, IServiceBus bus)
        {
            transport.MessageArrived -= transport_MessageArrived;
            transport.BeforeMessageTransactionCommit -= transport_BeforeMessageTransactionCommit;
            transport.BeforeMessageTransactionRollback -= transport_BeforeMessageTransactionRollback;
        }

        private void transport_BeforeMessageTransactionRollback(CurrentMessageInformation obj)
        {
            transactionScope.Dispose();
        }

        private void transport_BeforeMessageTransactionCommit(CurrentMessageInformation obj)
        {
            transactionScope.Dispose();
        }

    }
}
