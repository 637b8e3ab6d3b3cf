namespace WcfExtensions.ServiceModel.Channels
{
    /// <summary>
    /// The compression formats of System.IO.Compression that a message can be compressed with.
    /// </summary>
    public enum CompressionAlgorithm
    {
        GZip,
        Deflate
    }
}
