namespace JalraNo.Feedsource.Model.Enums
{
    /// <summary>
    /// The feed format a page is asked for; NotSet when the query string names none or an unknown one.
    /// </summary>
    public enum SyndicationType
    {
        NotSet,
        Rss,
        Atom
    }
}
