/*
 * Base class for both feed pages, which fills the presenter's view from the current request and
 * response. The format is read from the "type" parameter, and setting Syndication writes the feed
 * straight to the response.
 */
using System;
using System.ServiceModel.Syndication;
using System.Web.UI;
using System.Xml;
using JalraNo.Feedsource.Model.Enums;
using JalraNo.Feedsource.Web.Utils;

namespace JalraNo.Feedsource.Web
{
    /// <summary>
    /// What both feed pages give their presenter: the application's address, the format asked for,
    /// the feed written to the response and the status code set on it.
    /// </summary>
    public abstract class FeedPage : Page
    {
        public string ApplicationUrl
        {
            get { return Request.Url.GetLeftPart(UriPartial.Authority) + Request.ApplicationPath.TrimEnd('/'); }
        }

        public SyndicationType Type
        {
            get { return QueryString.GetSyndicationTypeParameter(Request, "type"); }
        }

        public SyndicationFeed Syndication
        {
            set
            {
                SyndicationFeedFormatter formatter;

                // Any other value, NotSet included, falls back to RSS 2.0.
                if ( Type == SyndicationType.Atom )
                {
                    Response.ContentType = "application/atom+xml";
                    formatter = new Atom10FeedFormatter(value);
                }
                else
                {
                    Response.ContentType = "application/rss+xml";
                    formatter = new Rss20FeedFormatter(value);
                }

                // Disposing the writer flushes the feed into the response output.
                using ( XmlWriter writer = XmlWriter.Create(Response.Output) )
                {
                    formatter.WriteTo(writer);
                }
            }
        }

        /// <summary>
        /// Handler that both pages attach to their presenter's StatusCode event.
        /// </summary>
        protected void OnStatusCode(object sender, StatusCodeEventArgs e)
        {
            Response.StatusCode = e.StatusCode;
        }
    }
}
