using System;
using System.IO;

namespace JalraNo.Feedsource.Model.Entities
{
    /// <summary>
    /// One recorded file event of a shared folder; OldPath is set for renames.
    /// </summary>
    public class SyndicatedFolderItemWrapper
    {
        public Guid Id { get; set; }
        public string Path { get; set; }
        public string OldPath { get; set; }
        public DateTime Time { get; set; }
        public WatcherChangeTypes Type { get; set; }
    }
}
