using System;

namespace JalraNo.Feedsource.Model
{
    /// <summary>
    /// A connection to the syndication service, closed when disposed.
    /// </summary>
    public interface ISyndicationServiceConsumer : ISyndicationService, IDisposable
    {
    }
}
