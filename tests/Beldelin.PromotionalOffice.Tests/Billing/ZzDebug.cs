using System;
using Beldelin.PromotionalOffice.Common;
using Beldelin.PromotionalOffice.Library.Models.InvoiceManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Billing
{
    public class ZzDebug
    {
        [Fact]
        public void Dbg()
        {
            ClientStart.SignIn();
            var invoice = Invoice.NewInvoice();
            var position = invoice.InvoicePositions.AddNew();
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("count " + invoice.InvoicePositions.Count + " same " + ReferenceEquals(position, invoice.InvoicePositions[0]) + " new " + position.IsNew + " child " + position.IsChild);
            var mi = typeof(Csla.Core.BusinessBase).GetMethod("MarkOld", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            mi.Invoke(position, null);
            sb.AppendLine("after MarkOld new " + position.IsNew + " dirty " + position.IsDirty + " self " + position.IsSelfDirty);
            System.IO.File.WriteAllText("/tmp/billing/dbg.txt", sb.ToString());
        }
    }
}
