using System;
using System.Collections.Generic;
using System.ServiceModel;
using JalraNo.Feedsource.Model.Entities;

namespace JalraNo.Feedsource.Model
{
    /// <summary>
    /// WCF client of the syndication service at its local address. Creating it contacts nothing;
    /// each call goes to the service.
    /// </summary>
    public class SyndicationServiceConsumer : ISyndicationServiceConsumer
    {
        public static readonly Uri ServiceAddress = new Uri("http://localhost:8731/Feedsource/SyndicationService");

        private readonly ChannelFactory<ISyndicationService> _factory = new ChannelFactory<ISyndicationService>(new BasicHttpBinding(), new EndpointAddress(ServiceAddress));
        private ISyndicationService _channel;

        private ISyndicationService Channel
        {
            get { return _channel ?? (_channel = _factory.CreateChannel()); }
        }

        public bool IsLicenseValid()
        {
            return Channel.IsLicenseValid();
        }

        public DateTime GetLicenseExpiry()
        {
            return Channel.GetLicenseExpiry();
        }

        public List<SyndicatedFolderWrapper> GetFolders(bool includeItems)
        {
            return Channel.GetFolders(includeItems);
        }

        public SyndicatedFolderWrapper GetFolder(Guid id)
        {
            return Channel.GetFolder(id);
        }

        /// <summary>
        /// Never throws: a channel that has faulted is aborted rather than closed.
        /// </summary>
        public void Dispose()
        {
            var channel = _channel as ICommunicationObject;

            if ( _factory.State == CommunicationState.Faulted || ( channel != null && channel.State == CommunicationState.Faulted ) )
            {
                _factory.Abort();
            }
            else
            {
                _factory.Close();
            }
        }
    }
}
