/*
 * Carries a redirect target URL, set once at construction and exposed read-only to event handlers.
 */
using System;

namespace JalraNo.Feedsource.Web.Utils
{
    public class RedirectEventArgs : EventArgs
    {
        private readonly string _redirectUrl;

        public RedirectEventArgs(string redirectUrl)
        {
            _redirectUrl = redirectUrl;
        }

        public string RedirectUrl
        {
            get { return _redirectUrl; }
        }
    }
}
