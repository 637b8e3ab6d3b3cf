/*
 * Adds the session contract to the compressing duplex channel by exposing the inner channel's own
 * session. Session identity and lifetime therefore belong to the inner channel, while sends and
 * receives gain compression.
 */
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    class CompressionDuplexSessionChannel : CompressionDuplexChannel<IDuplexSessionChannel>, IDuplexSessionChannel
    {
        public CompressionDuplexSessionChannel(ChannelManagerBase channelManagerBase, IDuplexSessionChannel innerChannel)
            : base(channelManagerBase, innerChannel)
        {
        }

        public IDuplexSession Session
        {
            get
            {
                return InnerChannel.Session;
            }
        }
    }
}
