/*
 * Carries one watched shared folder's settings and its recorded file events between the
 * syndication service and its clients, which receive it over the service contract after the
 * service deserialises it from XML.
 */
using System;
using System.Collections.Generic;

namespace JalraNo.Feedsource.Model.Entities
{
    /// <summary>
    /// A shared folder the syndication service watches: its settings and its recorded events.
    /// </summary>
    public class SyndicatedFolderWrapper
    {
        public Guid Id { get; set; }
        public string Path { get; set; }
        public bool Enabled { get; set; }
        public DateTime LastUpdated { get; set; }
        public int RecentItems { get; set; }
        public string Filter { get; set; }
        public bool FilterExcludeMatches { get; set; }
        public bool IncludeSubfolders { get; set; }
        public bool IncludeChanged { get; set; }
        public bool IncludeCreated { get; set; }
        public bool IncludeDeleted { get; set; }
        public bool IncludeRenamed { get; set; }
        /// <summary>
        /// GetFolders(false) returns each folder with this list emptied, not null, while GetFolder
        /// returns it filled.
        /// </summary>
        public List<SyndicatedFolderItemWrapper> FolderItems { get; set; }
    }
}
