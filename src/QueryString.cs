/*
 * Reads typed values from the request query string, with each method turning a missing or
 * unparsable parameter into a sentinel (Guid.Empty or SyndicationType.NotSet) instead of throwing,
 * so callers test for the sentinel.
 */
using System;
using System.Reflection;
using System.Web;
using log4net;
using JalraNo.Feedsource.Model.Enums;

namespace JalraNo.Feedsource.Web.Utils
{
    public static class QueryString
    {
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public static Guid GetGuidParameter(HttpRequest request, string name)
        {
            string parameter = request.QueryString[name];
            Guid id;

            // A missing key yields null and malformed text fails TryParse; both fall through to
            // Guid.Empty, which an explicitly empty guid also returns.
            if ( parameter != null && Guid.TryParse(parameter, out id) )
            {   
                return id;
            }

            return Guid.Empty;
        }

        public static SyndicationType GetSyndicationTypeParameter(HttpRequest request, string name)
        {
            string parameter = request.QueryString[name];

            if ( parameter != null )
            {
                try
                {
                    // Matching ignores case, so text that differs from a member name only in case
                    // still parses; empty or unknown text throws, is logged and ends at NotSet.
                    return (SyndicationType)Enum.Parse(typeof(SyndicationType), parameter, true);
                }
                catch ( Exception e )
                {
                    if ( Log.IsDebugEnabled )
                    {
                        Log.Debug(string.Format("GetSyndicationTypeParameter: {0}", e.Message));
                    }
                }   
            }

            return SyndicationType.NotSet;
        }
    }
}
