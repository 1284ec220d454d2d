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
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(DefaultBranding.Default.RssNewsFeedUrl);
            req.Method = "GET";
            req.UserAgent = "Fiddler";

            var ret = new List<NewsItem>();

            try
            {
                WebResponse response = req.GetResponse();

                XmlReader r = XmlReader.Create(response.GetResponseStream());

                XmlDocument doc0 = new XmlDocument();
                doc0.Load(r);

                XmlNodeList feeds = doc0.SelectNodes("rss/channel/item");
                
                if (feeds != null)
                {
                    foreach (XmlNode node0 in feeds)
                    {
                        XmlDocument xDoc = new XmlDocument();
                        xDoc.LoadXml(node0.OuterXml);

                        var newsItem = new NewsItem();

                        XmlNode node1 = xDoc.SelectSingleNode("item/title");
                        if (node1 != null)
                        {
                            newsItem.Title = node1.InnerText;
                        }

                        XmlNode node2 = xDoc.SelectSingleNode("item/link");
                        if (node2 != null)
                        {
                            newsItem.Link = node2.InnerText;
                        }

                        XmlNode node3 = xDoc.SelectSingleNode("item/description");
                        if (node3 != null)
                        {                           
                            newsItem.Description = node3.InnerText;
                        }

                        XmlNode node4 = xDoc.SelectSingleNode("item/pubDate");
                        if (node4 != null)
                        {
                            newsItem.Date = Convert.ToDateTime(node4.InnerText);
                        }

                        ret.Add(newsItem);
                    }
                }
            }
            catch (Exception){}
            
            return ret;
        }
    }
}
