/*
 * View contract for a single folder's feed: same inputs as the list view plus a Guid Id, and a
 * write-only slot for the feed.
 */
using System;
using System.Security.Principal;
using System.ServiceModel.Syndication;
using JalraNo.Feedsource.Model.Enums;

namespace JalraNo.Feedsource.Web.Utils.Views
{
    public interface IFolderView
    {
        IPrincipal User { get; }
        string ApplicationUrl { get; }
        SyndicationType Type { get; }
        Guid Id { get; }

        SyndicationFeed Syndication { set; }
    }
}
