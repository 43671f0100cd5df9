/*
 * View contract for the folder list: exposes the user, the base URL and the feed format, and
 * receives the finished feed.
 */
using System.Security.Principal;
using System.ServiceModel.Syndication;
using JalraNo.Feedsource.Model.Enums;

namespace JalraNo.Feedsource.Web.Utils.Views
{
    public interface IFolderListView
    {
        IPrincipal User { get; }
        string ApplicationUrl { get; }
        SyndicationType Type { get; }

        SyndicationFeed Syndication { set; }
    }
}
