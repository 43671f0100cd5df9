/*
 * Carries an integer status code, such as 403, 404 or 500, read-only after construction.
 */
using System;

namespace JalraNo.Feedsource.Web.Utils
{
    public class StatusCodeEventArgs : EventArgs
    {
        private readonly int _statusCode;

        public int StatusCode
        {
            get { return _statusCode; }
        }

        public StatusCodeEventArgs(int statusCode)
        {
            _statusCode = statusCode;
        }
    }
}
