/*
 * Compresses each non-null message before the inner output channel sends it, on both the
 * synchronous and asynchronous paths. It uses the MessageCompressor that the base class built from
 * the factory settings. The addresses, Via and EndSend are forwarded unchanged, since an output
 * channel never receives.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    class CompressionOutputChannel<TChannelShape> : CompressionChannel<TChannelShape>, IOutputChannel
        where TChannelShape : class, IOutputChannel
    {
        internal CompressionOutputChannel(ChannelManagerBase channelManagerBase, TChannelShape innerChannel)
            : base(channelManagerBase, innerChannel)
        {
        }

        /// <summary>
        /// A null message is passed on uncompressed, so its handling is left to the inner channel.
        /// </summary>
        public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginSend(message == null ? message : Compressor.CompressMessage(message), timeout, callback, state);
        }

        public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginSend(message == null ? message : Compressor.CompressMessage(message), callback, state);
        }

        /// <summary>
        /// EndSend needs no compression step, because BeginSend already compressed the message.
        /// </summary>
        public void EndSend(IAsyncResult result)
        {
            InnerChannel.EndSend(result);
        }

        public EndpointAddress RemoteAddress
        {
            get { return InnerChannel.RemoteAddress; }
        }

        public void Send(Message message, TimeSpan timeout)
        {
            InnerChannel.Send(message == null ? message : Compressor.CompressMessage(message), timeout);
        }

        public void Send(Message message)
        {
            InnerChannel.Send(message == null ? message : Compressor.CompressMessage(message));
        }

        public Uri Via
        {
            get { return InnerChannel.Via; }
        }
    }
}
