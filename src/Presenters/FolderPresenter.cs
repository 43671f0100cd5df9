/*
 * Builds a syndication feed describing one shared folder's recorded file changes, or reports a
 * status code when no feed can be given. InitView opens a consumer for the length of one call and
 * checks the license first. Next it looks up the folder by the view's Id and checks the user's
 * rights. It then either sets the view's Syndication or raises StatusCode with 403, 404 or 500.
 * GetSyndicationFeed turns each folder item into an entry whose HTML body comes from
 * FormatFolderItemContent. That formatter reads the license expiry InitView stored in a field, so
 * the expiry must be fetched before any formatting runs.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.ServiceModel.Syndication;
using System.Web;
using System.Web.UI;
using log4net;
using JalraNo.Feedsource.Model;
using JalraNo.Feedsource.Model.Entities;
using JalraNo.Feedsource.Web.Utils.Views;

namespace JalraNo.Feedsource.Web.Utils.Presenters
{
    public class FolderPresenter
    {
        /// <summary>
        /// Supplies the folder Id, the requesting user and the application URL, and receives the
        /// finished feed.
        /// </summary>
        private readonly IFolderView _view;
        private ISyndicationServiceConsumer _consumer;
        private bool _isLicenseValid;
        /// <summary>
        /// Set on each InitView call; DateTime.MaxValue makes FormatFolderItemContent leave out the
        /// trial notice.
        /// </summary>
        private DateTime _licenseExpiry;
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public event EventHandler<RedirectEventArgs> Redirect;
        /// <summary>
        /// Raised by InitView with 403, 404 or 500 in place of setting the view's feed.
        /// </summary>
        public event EventHandler<StatusCodeEventArgs> StatusCode;

        public FolderPresenter(IFolderView view)
        {
            _view = view;
        }

        public void InitView()
        {
            // The consumer is disposed when this block ends, so it is only used within this call.
            using ( _consumer = new SyndicationServiceConsumer() )
            {
                try
                {
                    _isLicenseValid = _consumer.IsLicenseValid();
                    // Read before the validity check so that _licenseExpiry is already set when
                    // items are formatted below.
                    _licenseExpiry = _consumer.GetLicenseExpiry();

                    if ( !_isLicenseValid )
                    {
                        // An invalid license returns the shared cached notice feed without a
                        // folder lookup or any status code.
                        _view.Syndication = SyndicationFormatter.LicenseInvalidFeed;
                        return;
                    }

                    // A null result means no folder matches the view's Id and becomes a 404.
                    SyndicatedFolderWrapper folder = _consumer.GetFolder(_view.Id);

                    if ( folder != null )
                    {
                        // Both remote access and read permission on this folder's path are
                        // required; failing either gives 403.
                        if ( Security.UserHasRemoteAccessRights(_view.User.Identity) && Security.UserHasReadPermission(folder.Path, _view.User.Identity) )
                        {
                            _view.Syndication = GetSyndicationFeed(folder);
                        }
                        else
                        {
                            StatusCode(this, new StatusCodeEventArgs(403));
                        }
                    }
                    else
                    {
                        StatusCode(this, new StatusCodeEventArgs(404));
                    }
                }
                catch ( Exception e )
                {
                    // Any exception from the lookup, the permission checks or feed building, such
                    // as a path that cannot form a URI, ends as a 500, and its message is logged
                    // only at debug level.
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(e.Message);
                    }

                    StatusCode(this, new StatusCodeEventArgs(500));
                }
            }
        }

        private SyndicationFeed GetSyndicationFeed(SyndicatedFolderWrapper folder)
        {
            // The feed is titled with the folder path and links to the application URL.
            var feed = new SyndicationFeed(folder.Path, string.Empty, new Uri(_view.ApplicationUrl))
                           {
                               Id = folder.Id.ToString(),
                               Generator = "Sample Vendor Feedsource for Windows Home Server (http://www.samplevendor.example)",
                               Language = CultureInfo.CurrentCulture.Name,                               
                               LastUpdatedTime = folder.FolderItems.Count > 0 ? folder.FolderItems.OrderByDescending(i => i.Time).First().Time : DateTime.Now
                           };

            // These four categories cover each change type an item can carry, and each item below
            // is tagged with one of them.
            feed.Categories.Add(new SyndicationCategory(WatcherChangeTypes.Changed.ToString()));
            feed.Categories.Add(new SyndicationCategory(WatcherChangeTypes.Created.ToString()));
            feed.Categories.Add(new SyndicationCategory(WatcherChangeTypes.Deleted.ToString()));
            feed.Categories.Add(new SyndicationCategory(WatcherChangeTypes.Renamed.ToString()));

            var items = new List<SyndicationItem>();

            foreach ( SyndicatedFolderItemWrapper folderItem in folder.FolderItems )
            {
                var item = new SyndicationItem
                           {
                               Id = folderItem.Id.ToString(),
                               Title = FormatFolderItemTitle(folderItem),
                               Content = FormatFolderItemContent(folderItem),
                               PublishDate = folderItem.Time
                           };

                item.Links.Add(SyndicationLink.CreateAlternateLink(new Uri(folderItem.Path), "application/octet-stream"));
                item.Categories.Add(new SyndicationCategory(folderItem.Type.ToString()));

                items.Add(item);
            }

            feed.Items = items;

            return feed;
        }

        /// <summary>
        /// Writes one paragraph holding links for the file name, its folder and its full path, a
        /// line with the change type and time, and an optional trial notice. Text taken from paths
        /// is HTML-encoded before it is written.
        /// </summary>
        private TextSyndicationContent FormatFolderItemContent(SyndicatedFolderItemWrapper item)
        {
            using ( var writer = new HtmlTextWriter(new StringWriter()) )
            {
                writer.RenderBeginTag(HtmlTextWriterTag.P);
                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                writer.Write("Name: ");
                writer.RenderEndTag();
                // AddAttribute applies to the next RenderBeginTag, so this href lands on the
                // anchor opened below.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, new Uri(item.Path).ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(HttpUtility.HtmlEncode(Path.GetFileName(item.Path)));
                writer.RenderEndTag();
                writer.WriteBreak();

                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                writer.Write("Folder: ");
                writer.RenderEndTag();
                // For a path with no parent directory GetDirectoryName returns null, new Uri then
                // throws, and the request ends as a 500.
                writer.AddAttribute(HtmlTextWriterAttribute.Href, new Uri(Path.GetDirectoryName(item.Path)).ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(HttpUtility.HtmlEncode(Path.GetDirectoryName(item.Path)));
                writer.RenderEndTag();
                writer.WriteBreak();

                writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                writer.Write("Path: ");
                writer.RenderEndTag();
                writer.AddAttribute(HtmlTextWriterAttribute.Href, new Uri(item.Path).ToString());
                writer.RenderBeginTag(HtmlTextWriterTag.A);
                writer.Write(HttpUtility.HtmlEncode(item.Path));
                writer.RenderEndTag();
                writer.WriteBreak();

                // Renamed items also show the previous file name taken from OldPath; all other
                // types show only the type and time.
                if ( item.Type != WatcherChangeTypes.Renamed )
                {
                    writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                    writer.Write(item.Type);
                    writer.RenderEndTag();
                    writer.Write(" at ");
                    // The time is written with the current culture's default date and time format.
                    writer.Write(item.Time);
                }
                else
                {   
                    writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                    writer.Write(item.Type);
                    writer.RenderEndTag();
                    writer.Write(" from ");
                    writer.RenderBeginTag(HtmlTextWriterTag.Strong);
                    writer.Write(HttpUtility.HtmlEncode(Path.GetFileName(item.OldPath)));
                    writer.RenderEndTag();
                    writer.Write(" at ");
                    writer.Write(item.Time);
                }


                // Any expiry other than DateTime.MaxValue is treated as a trial and appends a
                // notice with its short date and a purchase link.
                if (_licenseExpiry != DateTime.MaxValue)
                {
                    writer.WriteBreak();
                    writer.RenderBeginTag(HtmlTextWriterTag.Hr);
                    writer.RenderEndTag();
                    writer.Write(string.Format("Trial license expires {0}.", _licenseExpiry.ToShortDateString()));
                    writer.Write(" Please visit ");
                    writer.AddAttribute(HtmlTextWriterAttribute.Href, "http://www.samplevendor.example/Feedsource");
                    writer.RenderBeginTag(HtmlTextWriterTag.A);
                    writer.Write("http://www.samplevendor.example/Feedsource");
                    writer.RenderEndTag();
                    writer.Write(" to purchase a license.");
                }

                // Closes the paragraph opened at the start, so every part above sits inside one
                // paragraph element.
                writer.RenderEndTag();

                // Flushing pushes buffered output into the inner StringWriter before its text is
                // read.
                writer.Flush();
                
                return SyndicationContent.CreateHtmlContent(writer.InnerWriter.ToString());
            }
        }

        /// <summary>
        /// The title is only the file name, e.g. C:\Shares\a.txt gives a.txt, as plain text.
        /// </summary>
        private static TextSyndicationContent FormatFolderItemTitle(SyndicatedFolderItemWrapper file)
        {
            return SyndicationContent.CreatePlaintextContent(Path.GetFileName(file.Path));
        }
    }
}
