/*
 * Builds a syndication feed that lists the shared folders the current user may read, and hands it
 * to a view. InitView first checks remote access rights, then opens a service consumer for the
 * rest of the call. It stores license validity and expiry in fields, then either builds the folder
 * feed or sets a fixed license-invalid feed. GetSyndicationFeed and the HTML renderer read the
 * open consumer and the stored expiry, so they only work inside InitView's using block. The view
 * never sees an exception; failures are reported only as status codes through the StatusCode
 * event.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Web.UI;
using log4net;
using JalraNo.Feedsource.Model;
using JalraNo.Feedsource.Model.Entities;
using JalraNo.Feedsource.Web.Utils.Views;

namespace JalraNo.Feedsource.Web.Utils.Presenters
{
    public class FolderListPresenter
    {
        /// <summary>
        /// Logger named after the declaring type and shared by all instances.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        /// <summary>
        /// Fixed identifier stamped on every generated feed, so readers see the same feed id on
        /// every request.
        /// </summary>
        private static readonly Guid FeedId = new Guid("{E87BE932-BC90-4BFA-AE28-9CE6E57DD5A7}");

        public event EventHandler<RedirectEventArgs> Redirect;
        public event EventHandler<StatusCodeEventArgs> StatusCode;

        /// <summary>
        /// Supplies the user, the base URL and the requested format, and receives the finished feed
        /// through its write-only Syndication property.
        /// </summary>
        private readonly IFolderListView _view;

        /// <summary>
        /// Only usable during InitView's using block; GetSyndicationFeed reads folders through it.
        /// </summary>
        private ISyndicationServiceConsumer _consumer;
        private bool _isLicenseValid;
        /// <summary>
        /// FormatFolderItemContent treats DateTime.MaxValue as no expiry; any other value adds a
        /// trial notice to every item.
        /// </summary>
        private DateTime _licenseExpiry;

        public FolderListPresenter(IFolderListView view)
        {
            _view = view;
        }

        /// <summary>
        /// Any exception is logged at debug level and answered with a 500 through StatusCode.
        /// </summary>
        public void InitView()
        {
            try
            {
                // Users without remote access rights get a 403 through StatusCode and no feed;
                // StatusCode must have a subscriber or this raises.
                if (Security.UserHasRemoteAccessRights(_view.User.Identity))
                {
                    // Assigning the field in the using header lets the helper methods reach the
                    // consumer, while the block still disposes it at the end.
                    using (_consumer = new SyndicationServiceConsumer())
                    {
                        _isLicenseValid = _consumer.IsLicenseValid();
                        // Read before any item is built, because FormatFolderItemContent checks
                        // this field for each folder.
                        _licenseExpiry = _consumer.GetLicenseExpiry();

                        if (_isLicenseValid)
                        {
                            _view.Syndication = GetSyndicationFeed();
                        }
                        else
                        {
                            // An invalid license still gives the view a feed rather than an error
                            // status.
                            _view.Syndication = SyndicationFormatter.LicenseInvalidFeed;
                        }
                    }
                }
                else
                {
                    StatusCode(this, new StatusCodeEventArgs(403));
                }
            }
            catch (Exception e)
            {
                if (Log.IsDebugEnabled)
                {
                    Log.Debug(e.Message);
                }

                // Syndication is not set on this path, so the view gets no feed from this call.
                StatusCode(this, new StatusCodeEventArgs(500));
            }
        }

        /// <summary>
        /// Builds the feed header from the view's base URL and the current culture, stamped with
        /// local time. One item is added for each enabled folder the user can read.
        /// </summary>
        private SyndicationFeed GetSyndicationFeed()
        {
            var feed = new SyndicationFeed("Feedsource for Windows Home Server", "RSS feeds for Shared Folders", new Uri(_view.ApplicationUrl))
                           {
                               Id = FeedId.ToString(),
                               Generator = "Sample Vendor Feedsource for Windows Home Server (http://www.vendor.example)",
                               Language = System.Globalization.CultureInfo.CurrentCulture.Name,
                               LastUpdatedTime = DateTime.Now,
                           };

            var items = new List<SyndicationItem>();

            // For example, three folders of which one is disabled and one is unreadable produce a
            // single item; ToList materializes the filtered set before the loop starts.
            foreach (var folder in _consumer.GetFolders(false).Where(f => f.Enabled && Security.UserHasReadPermission(f.Path, _view.User.Identity)).ToList())
            {
                if (Security.UserHasReadPermission(folder.Path, _view.User.Identity))
                {
                    var item = new SyndicationItem
                                    {
                                        Id = folder.Id.ToString(),
                                        Title = FormatFolderTitle(folder),
                                        Content = FormatFolderItemContent(folder),
                                        PublishDate = folder.LastUpdated,
                                    };

                    // The permalink points at the folder's own feed, in the same format that the
                    // list was requested in.
                    item.AddPermalink(new Uri(GetFolderRssUrl(folder, _view.Type)));

                    items.Add(item);
                }
            }

            // Assigned once after the loop; with no matching folders the feed is still valid but
            // has no items.
            feed.Items = items;
            
            return feed;
        }

        /// <summary>
        /// The title is the folder path as plain text, so markup in a path is not interpreted.
        /// </summary>
        private static TextSyndicationContent FormatFolderTitle(SyndicatedFolderWrapper folder)
        {
            return SyndicationContent.CreatePlaintextContent(folder.Path);
        }

        /// <summary>
        /// Renders the item body as HTML into a StringWriter: a linked path, a list of settings,
        /// links for both formats and an optional trial notice.
        /// </summary>
        private TextSyndicationContent FormatFolderItemContent(SyndicatedFolderWrapper folder)
        {
            using (var writer = new HtmlTextWriter(new StringWriter()))
            {
                writer.RenderBeginTag(HtmlTextWriterTag.P);

                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                // HtmlTextWriter queues attributes until the next RenderBeginTag, so the href must
                // be added just before the A tag opens.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, GetFolderRssUrl(folder, _view.Type));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(folder.Path);
                writer.RenderEndTag();
                // RenderEndTag pops the most recently opened tag, so this closes A and then
                // Strong.
                writer.RenderEndTag();

                writer.Write(" is syndicated with the following settings:");

                writer.RenderBeginTag(HtmlTextWriterTag.Ul);

                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                writer.Write("Show ");
                writer.Write(folder.RecentItems);
                writer.Write(" most recent events");
                writer.RenderEndTag();

                writer.RenderBeginTag(HtmlTextWriterTag.Li);
                // The two checks are complementary, so exactly one wording is written before the
                // filter text.
                if (folder.FilterExcludeMatches)
                {
                    writer.Write("Include all files except '");
                }
                if (!folder.FilterExcludeMatches)
                {
                    writer.Write("Exclude all files except '");
                }
                writer.Write(folder.Filter);
                writer.Write("'");
                writer.RenderEndTag();

                // The list always holds the count item and the filter item; each true option flag
                // adds one more item.
                if (folder.IncludeSubfolders)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.Write("Include subfolders");
                    writer.RenderEndTag();
                }

                if (folder.IncludeChanged)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.Write("Show changed events");
                    writer.RenderEndTag();
                }

                if (folder.IncludeCreated)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.Write("Show created events");
                    writer.RenderEndTag();
                }

                if (folder.IncludeDeleted)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.Write("Show delete events");
                    writer.RenderEndTag();
                }

                if (folder.IncludeRenamed)
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    writer.Write("Show renamed events");
                    writer.RenderEndTag();
                }

                // Closes the UL; the feed links that follow are still inside the outer paragraph.
                writer.RenderEndTag();

                writer.Write("Syndication feeds for this folder: ");
                // Both format links are always written regardless of the view's Type, unlike the
                // title link, which follows it.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, GetFolderRssUrl(folder, Model.Enums.SyndicationType.Rss));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write("RSS 2.0");
                writer.RenderEndTag();
                writer.Write(" | ");
                writer.AddAttribute(HtmlTextWriterAttribute.Href, GetFolderRssUrl(folder, Model.Enums.SyndicationType.Atom));
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write("Atom");
                writer.RenderEndTag();

                // A finite expiry, for example a trial date, appends a rule, the expiry in short
                // date form and a purchase link; MaxValue skips all of this.
                if (_licenseExpiry != DateTime.MaxValue)
                {
                    writer.WriteBreak();
                    writer.RenderBeginTag(HtmlTextWriterTag.Hr);
                    writer.RenderEndTag();

                    writer.Write(String.Format("Trial license expires {0}.", _licenseExpiry.ToShortDateString()));
                    writer.Write(" Please visit ");
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "http://www.vendor.example/Feedsource");
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write("http://www.vendor.example/Feedsource");
                    writer.RenderEndTag();
                    writer.Write(" to purchase a license.");
                }

                // Closes the outer P, the first tag opened.
                writer.RenderEndTag();

                // Flush pushes buffered output into the StringWriter before InnerWriter is read.
                writer.Flush();

                return SyndicationContent.CreateHtmlContent(writer.InnerWriter.ToString());
            }
        }

        /// <summary>
        /// A base URL X yields "X/Folder.aspx?id=" followed by the folder id; X is used as given,
        /// so a trailing slash would be doubled.
        /// </summary>
        private string GetFolderRssUrl(SyndicatedFolderWrapper folder)
        {
            return String.Format("{0}/Folder.aspx?id={1}", _view.ApplicationUrl, folder.Id);
        }

        /// <summary>
        /// The type is formatted by its enum name, so Rss appends "&amp;type=Rss" to the base
        /// folder URL.
        /// </summary>
        private string GetFolderRssUrl(SyndicatedFolderWrapper folder, Model.Enums.SyndicationType type)
        {
            return String.Format("{0}&type={1}", GetFolderRssUrl(folder), type);
        }
    }
}
