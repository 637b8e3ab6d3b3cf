namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// The kind of a network update, one for each LinkedInNetworkUpdate subclass.
    /// </summary>
    public enum LinkedInNetworkUpdateType
    {
        Answer,
        Connection,
        GroupJoin,
        Job,
        Picture,
        Profile,
        Question,
        Recommendation,
        Status
    }
}
