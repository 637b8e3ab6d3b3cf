namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// The network searched; the lowercased member name is sent as the network parameter.
    /// </summary>
    public enum LinkedInSearchNetworkTypes
    {
        In,
        Out
    }
}
