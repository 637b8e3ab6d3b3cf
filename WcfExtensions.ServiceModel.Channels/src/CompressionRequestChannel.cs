/*
 * Compresses each request before handing it to the inner request channel, then decompresses the
 * reply that comes back, so one call covers both directions. Compression uses this channel's
 * configured MessageCompressor, while the reply goes through the static
 * MessageCompressor.DecompressMessage. In the asynchronous pair, BeginRequest compresses and
 * EndRequest decompresses.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    class CompressionRequestChannel<TChannelShape> : CompressionChannel<TChannelShape>, IRequestChannel
        where TChannelShape : class, IRequestChannel
    {
        internal CompressionRequestChannel(ChannelManagerBase channelManagerBase, TChannelShape innerChannel)
            : base(channelManagerBase, innerChannel)
        {
        }

        public IAsyncResult BeginRequest(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginRequest(Compressor.CompressMessage(message), timeout, callback, state);
        }

        public IAsyncResult BeginRequest(Message message, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginRequest(Compressor.CompressMessage(message), callback, state);
        }

        /// <summary>
        /// A null reply is returned as null rather than passed to the decompressor.
        /// </summary>
        public Message EndRequest(IAsyncResult result)
        {
            var message = InnerChannel.EndRequest(result);
            return message == null ? null : MessageCompressor.DecompressMessage(message);
        }

        public EndpointAddress RemoteAddress
        {
            get { return InnerChannel.RemoteAddress; }
        }

        /// <summary>
        /// The parameter is reassigned to the compressed message, so the inner request sends the
        /// compressed copy, while the caller's own variable still refers to the original message.
        /// </summary>
        public Message Request(Message message, TimeSpan timeout)
        {
            message = Compressor.CompressMessage(message);
            var result = InnerChannel.Request(message, timeout);
            return result == null ? null : MessageCompressor.DecompressMessage(result);
        }

        public Message Request(Message message)
        {
            message = Compressor.CompressMessage(message);
            var result = InnerChannel.Request(message);
            return result == null ? null : MessageCompressor.DecompressMessage(result);
        }

        public Uri Via
        {
            get { return InnerChannel.Via; }
        }
    }
}
