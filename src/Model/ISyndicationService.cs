using System;
using System.Collections.Generic;
using System.ServiceModel;
using JalraNo.Feedsource.Model.Entities;

namespace JalraNo.Feedsource.Model
{
    /// <summary>
    /// The operations of the syndication service on the home server, which watches the shared
    /// folders, records their events and holds the license.
    /// </summary>
    [ServiceContract]
    public interface ISyndicationService
    {
        [OperationContract]
        bool IsLicenseValid();

        /// <summary>
        /// DateTime.MaxValue means the license does not expire.
        /// </summary>
        [OperationContract]
        DateTime GetLicenseExpiry();

        [OperationContract]
        List<SyndicatedFolderWrapper> GetFolders(bool includeItems);

        /// <summary>
        /// The folder with its events, or null when no folder has that id.
        /// </summary>
        [OperationContract]
        SyndicatedFolderWrapper GetFolder(Guid id);
    }
}
