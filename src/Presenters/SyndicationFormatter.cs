/*
 * Supplies the fixed one-item feed that FolderPresenter returns in place of a folder feed when the
 * license check fails. The feed is built on first access of LicenseInvalidFeed and kept in a
 * static field, and the same instance is returned afterwards. Its item id and timestamps therefore
 * stay as they were at first build. The item's HTML body is produced with an HtmlTextWriter over a
 * StringWriter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.ServiceModel.Syndication;
using System.Web.UI;

namespace JalraNo.Feedsource.Web.Utils.Presenters
{
    public class SyndicationFormatter
    {
        /// <summary>
        /// Stays null until LicenseInvalidFeed is first read, then holds the shared feed for the
        /// life of the process.
        /// </summary>
        private static SyndicationFeed _invalidLicenseFeed;

        public static SyndicationFeed LicenseInvalidFeed
        {
            get
            {
                if (_invalidLicenseFeed == null)
                {
                    _invalidLicenseFeed = new SyndicationFeed("Syndicated Shared Folders - License Expired", "Syndication feeds for shared folders", new Uri("http://www.samplevendor.example"))
                                              {
                                                  Id = Guid.Empty.ToString(),
                                                  Generator = "Sample Vendor Feedsource for Windows Home Server (http://www.samplevendor.example)",
                                                  Language = CultureInfo.CurrentCulture.Name,
                                                  LastUpdatedTime = DateTime.Now
                                              };

                    var items = new List<SyndicationItem>();

                    var item = new SyndicationItem
                               {
                                   Id = Guid.NewGuid().ToString(),
                                   Title = FormatInvalidLicenseItemTitle(),
                                   Content = FormatInvalidLicenseItemContent(),
                                   PublishDate = DateTime.Now
                               };

                    items.Add(item);

                    _invalidLicenseFeed.Items = items;
                }

                return _invalidLicenseFeed;
            }
        }

        private static TextSyndicationContent FormatInvalidLicenseItemTitle()
        {
            return SyndicationContent.CreatePlaintextContent("Feedsource for Windows Home Server - License Expired");
        }

        /// <summary>
        /// Builds four paragraphs: the expiry message, a note that monitoring continues, a purchase
        /// link, and steps for entering a new license.
        /// </summary>
        private static TextSyndicationContent FormatInvalidLicenseItemContent()
        {
            using ( var writer = new HtmlTextWriter(new StringWriter()) )
            {
                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                writer.Write("Your license has expired.");
                writer.RenderEndTag();
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.Write("Don't panic! The Feedsource service is still monitoring your Shared Folders. As soon as you enter your new license your RSS feeds will be updated with all the latest changes.");
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.Write("Please visit ");
                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                // The href is set after the strong tag is opened, so it attaches to the anchor
                // that follows, nested inside the strong element.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, "http://www.samplevendor.example/Feedsource");
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write("http://www.samplevendor.example/Feedsource");
                writer.RenderEndTag();
                writer.RenderEndTag();
                writer.Write(" to purchase a license. It's quick and easy!");
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.Write("Once you have your license, open the Windows Home Server Console and find the ");
                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                writer.Write("Feedsource");
                writer.RenderEndTag();
                writer.Write(" tab in the Settings dialog. Copy and paste your registered email address and the license text into the form, and click the 'Register' button.");
                writer.RenderEndTag();

                // Flushing ensures all rendered tags reach the inner StringWriter before its text
                // becomes the item content.
                writer.Flush();

                return SyndicationContent.CreateHtmlContent(writer.InnerWriter.ToString());
            }
        }
    }
}
