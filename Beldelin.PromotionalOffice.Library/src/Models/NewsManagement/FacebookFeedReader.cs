/*
 * Downloads the RSS feed at the branding's configured news feed URL and turns each
 * rss/channel/item element into a NewsItem. StartReading sends a GET and loads the whole response
 * into an XmlDocument. It then copies title, link, description and pubDate from each item, but
 * only where that child element exists. Any exception in the request or parsing is swallowed, so
 * callers get the items gathered so far, possibly none, and never an error.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Net;
using Beldelin.PromotionalOffice.Branding;

namespace Beldelin.PromotionalOffice.Library.Models.NewsManagement
{
    public static class FacebookFeedReader
    {
        public static List<NewsItem> StartReading()
        {            
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(DefaultBranding.Default.RssNewsFeedUrl);
            request.Method = "GET";
            request.UserAgent = "Fiddler";

            var newsItems = new List<NewsItem>();

            try
            {
                WebResponse response = request.GetResponse();

                XmlReader reader = XmlReader.Create(response.GetResponseStream());

                XmlDocument feedDocument = new XmlDocument();
                feedDocument.Load(reader);

                XmlNodeList feeds = feedDocument.SelectNodes("rss/channel/item");
                
                if (feeds != null)
                {
                    foreach (XmlNode itemNode in feeds)
                    {
                        // Each item is parsed again into its own document so the item/... paths
                        // below resolve from that item as the root rather than from the whole
                        // feed.
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.LoadXml(itemNode.OuterXml);

                        var newsItem = new NewsItem();

                        XmlNode titleNode = xDoc.SelectSingleNode("item/title");
                        if (titleNode != null)
                        {
                            newsItem.Title = titleNode.InnerText;
                        }

                        XmlNode linkNode = xDoc.SelectSingleNode("item/link");
                        if (linkNode != null)
                        {
                            newsItem.Link = linkNode.InnerText;
                        }

                        XmlNode descriptionNode = xDoc.SelectSingleNode("item/description");
                        if (descriptionNode != null)
                        {                           
                            newsItem.Description = descriptionNode.InnerText;
                        }

                        XmlNode pubDateNode = xDoc.SelectSingleNode("item/pubDate");
                        if (pubDateNode != null)
                        {
                            // Parsed with the current culture; a date it cannot read throws, which
                            // ends the loop, so later items are dropped while earlier ones are
                            // still returned.
                            newsItem.Date = Convert.ToDateTime(pubDateNode.InnerText);
                        }

                        newsItems.Add(newsItem);
                    }
                }
            }
            catch (Exception){}
            
            return newsItems;
        }
    }
}
