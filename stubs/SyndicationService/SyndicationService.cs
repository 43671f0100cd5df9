// Stand-in for the syndication service that runs on the home server, watches the shared folders,
// records their events and holds the license. It hosts the Model's service contract at the address
// the consumer connects to and serves folders and events from an XML data file (usage:
// SyndicationService.exe folders.xml). It holds no license: IsLicenseValid is always false.

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using System.Xml.Serialization;
using JalraNo.Feedsource.Model;
using JalraNo.Feedsource.Model.Entities;

namespace JalraNo.Feedsource.SyndicationService
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
    public class SyndicationService : ISyndicationService
    {
        private static readonly XmlSerializer Serializer = new XmlSerializer(typeof(List<SyndicatedFolderWrapper>), new XmlRootAttribute("Folders"));

        private readonly string _dataFile;

        public SyndicationService(string dataFile)
        {
            _dataFile = dataFile;
        }

        public static ServiceHost Start(string dataFile)
        {
            var host = new ServiceHost(new SyndicationService(dataFile));
            host.AddServiceEndpoint(typeof(ISyndicationService), new BasicHttpBinding(), SyndicationServiceConsumer.ServiceAddress);
            host.Open();
            return host;
        }

        public static void Main(string[] args)
        {
            using ( Start(args[0]) )
            {
                Console.WriteLine("Syndication service stand-in listening at {0}", SyndicationServiceConsumer.ServiceAddress);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public bool IsLicenseValid()
        {
            return false;
        }

        public DateTime GetLicenseExpiry()
        {
            return DateTime.MinValue;
        }

        public List<SyndicatedFolderWrapper> GetFolders(bool includeItems)
        {
            List<SyndicatedFolderWrapper> folders = ReadFolders();

            if ( !includeItems )
            {
                folders.ForEach(f => f.FolderItems.Clear());
            }

            return folders;
        }

        public SyndicatedFolderWrapper GetFolder(Guid id)
        {
            return ReadFolders().FirstOrDefault(f => f.Id == id);
        }

        private List<SyndicatedFolderWrapper> ReadFolders()
        {
            using ( var reader = File.OpenRead(_dataFile) )
            {
                return (List<SyndicatedFolderWrapper>)Serializer.Deserialize(reader);
            }
        }
    }
}
