/*
 * The single-folder feed page, which passes the folder id from the query string to
 * FolderPresenter.
 */
using System;
using JalraNo.Feedsource.Web.Utils;
using JalraNo.Feedsource.Web.Utils.Presenters;
using JalraNo.Feedsource.Web.Utils.Views;

namespace JalraNo.Feedsource.Web
{
    /// <summary>
    /// Folder.aspx?id=&lt;guid&gt;&amp;type=Rss|Atom: the feed of one shared folder's events.
    /// </summary>
    public class Folder : FeedPage, IFolderView
    {
        public Guid Id
        {
            // A request without an id gives Guid.Empty.
            get { return QueryString.GetGuidParameter(Request, "id"); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);

            var presenter = new FolderPresenter(this);
            // Attached before InitView so that a status raised during it reaches the response.
            presenter.StatusCode += OnStatusCode;
            presenter.InitView();
        }
    }
}
