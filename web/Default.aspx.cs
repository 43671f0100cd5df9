using System;
using JalraNo.Feedsource.Web.Utils.Presenters;
using JalraNo.Feedsource.Web.Utils.Views;

namespace JalraNo.Feedsource.Web
{
    /// <summary>
    /// The application's root page: the feed of the shared folders the user may read.
    /// </summary>
    public class Default : FeedPage, IFolderListView
    {
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var presenter = new FolderListPresenter(this);
            presenter.StatusCode += OnStatusCode;
            presenter.InitView();
        }
    }
}
