namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// The search order; the lowercased member name is sent as the sort-criteria parameter.
    /// </summary>
    public enum LinkedInSearchSortTypes
    {
        Connections,
        Recommenders,
        Distance,
        Relevance
    }
}
