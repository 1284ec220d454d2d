using System;
using System.Globalization;
using Beldelin.PromotionalOffice.Library.Models.StatisticManagement;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    public class ProbeTests
    {
        private static TurnoverOnArticleGetListCriteria Criteria()
        {
            var culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try { return (TurnoverOnArticleGetListCriteria)TurnoverOnArticleGetListCriteria.CreateDefault(); }
            finally { CultureInfo.CurrentCulture = culture; }
        }
        [Fact] public void T() { ClientStart.SignIn(); TurnoverOnArticleTenderList.GetList(Criteria()); }
        [Fact] public void I() { ClientStart.SignIn(); TurnoverOnArticleIndentList.GetList(Criteria()); }
        [Fact] public void V() { ClientStart.SignIn(); TurnoverOnArticleInvoiceList.GetList(Criteria()); }
        [Fact] public void P() { ClientStart.SignIn(); TurnoverOnArticlePurchaseOrderList.GetList(Criteria()); }
        [Fact] public void S() { ClientStart.SignIn(); IndentStatisticObject.GetStatistic(); }
        [Fact] public void Start() { ClientStart.SignIn(); Beldelin.PromotionalOffice.Library.Models.StartScreen.StartScreenStatistikObject.Get(); }
    }
}
