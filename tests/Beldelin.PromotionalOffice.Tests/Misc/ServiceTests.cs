/*
 * Tests services outside the main business objects. An HttpListener on a local port plays the news
 * feed, rows go straight into the management database with SQL, and small commands return the
 * server date, the translation file list and the fields of one table row. The feed test answers
 * exactly one request on a background task and checks the reader both with and without a server.
 * The web-shop test writes a browser row with one button and two frames, then reads them back
 * through the select list and a data portal command.
 */
using System;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Beldelin.PromotionalOffice.DataLayer;
using Beldelin.PromotionalOffice.Library;
using Beldelin.PromotionalOffice.Library.Helpers.Commands;
using Beldelin.PromotionalOffice.Library.Models.NewsManagement;
using Beldelin.PromotionalOffice.Library.Models.WebBrowserManagment;
using Beldelin.PromotionalOffice.Tests.Start;
using Xunit;

namespace Beldelin.PromotionalOffice.Tests.Misc
{
    // The news feed the branding names (served here on the loopback), the web-shop browser
    // entries of the management database, the server's date, the translation files and a value read
    // from a table by its conditions. (ApplicationError.Save: Start/LoginTests.)
    public class ServiceTests
    {
        [Fact]
        public void NewsFeedItemsAreReadFromTheBrandingsUrl()
        {
            // The second item has only a title, so it tests an item with no link, description or
            // date. The "&amp;" entity is expected back as a plain "&".
            const string feed = "<rss version=\"2.0\"><channel><title>news</title>"
                + "<item><title>Fair</title><link>http://example.com/fair</link><description>Come &amp; see</description><pubDate>Mon, 07 Dec 2026 10:00:00 GMT</pubDate></item>"
                + "<item><title>Catalogue</title></item></channel></rss>";
            using (var listener = new HttpListener())
            {
                // HttpListener answers only URLs under this prefix, so the reader has to request
                // exactly this path.
                listener.Prefixes.Add("http://127.0.0.1:47913/news/");
                listener.Start();
                // GetContext blocks until one request arrives. The server therefore runs on a pool
                // task while the reader calls it from the test thread.
                var serve = Task.Run(() =>
                {
                    var context = listener.GetContext();
                    byte[] body = Encoding.UTF8.GetBytes(feed);
                    context.Response.ContentType = "application/rss+xml";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });

                var items = FacebookFeedReader.StartReading();
                // Waiting makes an exception thrown in the serving task surface in the test.
                serve.Wait();
                Assert.Equal(new[] { "Fair", "Catalogue" }, items.Select(i => i.Title));
                Assert.Equal("http://example.com/fair", items[0].Link);
                Assert.Equal("Come & see", items[0].Description);
                // Both sides are compared in UTC, so the time zone of the machine running the test
                // does not matter.
                Assert.Equal(new DateTime(2026, 12, 7, 10, 0, 0, DateTimeKind.Utc), items[0].Date.ToUniversalTime());
            }
            // Nobody serves the feed now: the reader gives no items rather than an error.
            Assert.Empty(FacebookFeedReader.StartReading());
        }

        [Fact]
        public void WebShopBrowserEntryIsListedAndFetchedWithItsButtonsAndFrames()
        {
            // The getter is evaluated only for its effect and the value is thrown away. This test
            // does not sign in.
            _ = ClientStart.Context;
            // A fresh site value makes the Single lookup on the select list find only this row.
            string site = "http://shop.example.com/" + Guid.NewGuid().ToString("N");
            long id;
            using (var manager = Database.GetManagementConnection())
            using (var command = manager.CreateCommand())
            {
                // ExecuteScalar returns the result of the trailing SELECT. LAST_INSERT_ID gives
                // the id generated by this connection's insert.
                command.CommandText = "INSERT INTO Web_WebBrowser (WebBrowserLoginSide) VALUES (@site); SELECT LAST_INSERT_ID()";
                command.Parameters.AddWithValue("site", site);
                id = Convert.ToInt64(command.ExecuteScalar());
                // The second frame leaves its character and distributor NULL. This is the row the
                // check for FrameCharacterEnum.Nothing reads.
                command.CommandText = "INSERT INTO Web_WebBrowserButton (Web_WebBrowserId, ButtonCharacter, ButtonName, MethodName) VALUES (@id, 4, 'login', 'click');"
                    + " INSERT INTO Web_WebBrowserFrame (Web_WebBrowserId, ButtonCharacter, ButtonName, MethodName, FrameCharacter, FrameDistributor, FrameName) VALUES (@id, 6, 'go', 'submit', 'Suche', 3, 'main'), (@id, NULL, '', '', 'other', NULL, 'side')";
                // The "id" parameter ties the button and both frames to the browser row just
                // inserted.
                command.Parameters.AddWithValue("id", id);
                command.ExecuteNonQuery();
            }

            Assert.Equal(site, WebBrowserSelectList.GetList().Single(i => i.PrimaryId == id).WebShopName);
            var browser = Csla.DataPortal.Execute(new WebShopFetchCommand { WebId = id }).Result;
            Assert.Equal(site, browser.Website);
            Assert.Equal("click", browser.GetRowByCharacter(ButtonCharacterEnum.LoginButton).MethodName);
            var frame = browser.GetFrameRowByCharacter(ButtonCharacterEnum.SearchButton);
            Assert.Equal(FrameCharacterEnum.Suche, frame.FrameCharacter);
            Assert.Equal(3, frame.FrameDistributor);
            Assert.Equal(FrameCharacterEnum.Nothing, browser.FrameRows.Single(f => f.FrameName == "side").FrameCharacter);

            // Without a WebId the command fails on the data portal, and the caller sees a
            // DataPortalException.
            Assert.Throws<Csla.DataPortalException>(() => Csla.DataPortal.Execute(new WebShopFetchCommand()));
        }

        [Fact]
        public void ServerDateAndTranslationFilesAreServed()
        {
            _ = ClientStart.Context;
            // Expects the server's clock to be within one minute of the test machine's.
            Assert.True(Math.Abs((GetServerDateCommand.GetServerDate() - DateTime.Now).TotalMinutes) < 1);
            // Assert.Equal compares the sequences position by position, so the files must come
            // back in this order.
            Assert.Equal(new[] { "nl.bin", "en.bin", "fr.bin", "de.bin", "es.bin" }, GetTranslationCommand.GetTranslationFiles().Select(f => f.FileName));
        }

        [Fact]
        public void ValueIsReadFromATableByItsConditionsAndAQueryWithoutConditionIsRefused()
        {
            ClientStart.SignIn();
            // The arguments name the table, the field to read, and a condition field with its
            // value. The row of UserId 1 is expected to have login "admin" and short name "ADM".
            var parameter = new GetValueFromTableCommand.GetValueFromTableCommandParameter("User", "LoginName", "UserId", 1L);
            parameter.AddField("ShortName");
            var row = GetValueFromTableCommand.Execute(parameter).Single();
            Assert.Equal("admin", row["LoginName"]);
            Assert.Equal("ADM", row["ShortName"]);

            var noCondition = new GetValueFromTableCommand.GetValueFromTableCommandParameter("User");
            noCondition.AddField("LoginName");
            // A query that has no condition is refused.
            Assert.Throws<InvalidOperationException>(() => GetValueFromTableCommand.Execute(noCondition));
            // Adding a field that is already listed throws ArgumentException.
            Assert.Throws<ArgumentException>(() => noCondition.AddField("LoginName"));
        }
    }
}
