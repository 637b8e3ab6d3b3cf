/*
 * Adds the session contract to the compressing request channel. Session returns the inner
 * channel's IOutputSession, so session state stays with the inner channel while requests and
 * replies are compressed.
 */
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    sealed class CompressionRequestSessionChannel : CompressionRequestChannel<IRequestSessionChannel>, IRequestSessionChannel
    {
        internal CompressionRequestSessionChannel(ChannelManagerBase channelManagerBase, IRequestSessionChannel innerChannel)
            : base(channelManagerBase, innerChannel)
        {
        }

        public IOutputSession Session
        {
            get { return InnerChannel.Session; }
        }
    }
}
