/*
 * Adds the session contract to the compressing output channel by returning the inner channel's own
 * session, so sending behaves exactly as in CompressionOutputChannel.
 */
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    sealed class CompressionOutputSessionChannel : CompressionOutputChannel<IOutputSessionChannel>, IOutputSessionChannel
    {
        internal CompressionOutputSessionChannel(ChannelManagerBase channelManagerBase, IOutputSessionChannel innerChannel)
            : base(channelManagerBase, innerChannel)
        {
        }

        public IOutputSession Session
        {
            get { return InnerChannel.Session; }
        }
    }
}
