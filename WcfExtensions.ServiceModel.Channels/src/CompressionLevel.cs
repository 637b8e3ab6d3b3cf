namespace WcfExtensions.ServiceModel.Channels
{
    /// <summary>
    /// The levels of System.IO.Compression.CompressionLevel, with the same values.
    /// </summary>
    public enum CompressionLevel
    {
        Optimal = 0,
        Fastest = 1,
        NoCompression = 2
    }
}
