/*
 * Adds compression in both directions to a duplex channel. Each non-null message sent is replaced
 * by the compressed form from this channel's MessageCompressor before the inner channel sends it.
 * Each non-null message received from the inner channel goes through the static
 * MessageCompressor.DecompressMessage before it reaches the caller. Calls that carry no message,
 * such as WaitForMessage, EndSend and the address properties, go straight to the inner channel.
 * Decompression is a static call that takes only the message, so it does not use the configured
 * algorithm or level.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    class CompressionDuplexChannel<TChannelShape> : CompressionChannel<TChannelShape>, IDuplexChannel
        where TChannelShape : class, IDuplexChannel
    {
        public CompressionDuplexChannel(ChannelManagerBase channelManagerBase, TChannelShape innerChannel)
            : base(channelManagerBase, innerChannel)
        {
        }

        public IAsyncResult BeginReceive(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginReceive(timeout, callback, state);
        }

        public IAsyncResult BeginReceive(AsyncCallback callback, object state)
        {
            return InnerChannel.BeginReceive(callback, state);
        }

        public IAsyncResult BeginTryReceive(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginTryReceive(timeout, callback, state);
        }

        public IAsyncResult BeginWaitForMessage(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginWaitForMessage(timeout, callback, state);
        }

        /// <summary>
        /// A null message from the inner channel is returned unchanged instead of being handed to
        /// the decompressor.
        /// </summary>
        public Message EndReceive(IAsyncResult result)
        {
            var received = InnerChannel.EndReceive(result);
            return received == null ? received : MessageCompressor.DecompressMessage(received);
        }

        /// <summary>
        /// A true result can still come with a null message. Only a message that is both received
        /// and non-null is decompressed, and the inner result is returned as is.
        /// </summary>
        public bool EndTryReceive(IAsyncResult result, out Message message)
        {
            var wasReceived = InnerChannel.EndTryReceive(result, out message);

            if (wasReceived && message != null)
            {
                message = MessageCompressor.DecompressMessage(message);
            }

            return wasReceived;
        }

        /// <summary>
        /// Waiting only reports that a message is available; the message is decompressed later,
        /// when Receive or TryReceive takes it.
        /// </summary>
        public bool EndWaitForMessage(IAsyncResult result)
        {
            return InnerChannel.EndWaitForMessage(result);
        }

        public EndpointAddress LocalAddress
        {
            get { return InnerChannel.LocalAddress; }
        }

        public Message Receive(TimeSpan timeout)
        {
            var received = InnerChannel.Receive(timeout);
            return received == null ? received : MessageCompressor.DecompressMessage(received);
        }

        public Message Receive()
        {
            var received = InnerChannel.Receive();
            return received == null ? received : MessageCompressor.DecompressMessage(received);
        }

        /// <summary>
        /// The same rule as EndTryReceive applies: a false result or a null message leaves message
        /// untouched.
        /// </summary>
        public bool TryReceive(TimeSpan timeout, out Message message)
        {
            bool received = InnerChannel.TryReceive(timeout, out message);

            if (received && message != null)
            {
                message = MessageCompressor.DecompressMessage(message);
            }

            return received;
        }

        public bool WaitForMessage(TimeSpan timeout)
        {
            return InnerChannel.WaitForMessage(timeout);
        }

        /// <summary>
        /// A null message skips compression and reaches the inner channel as null, so the inner
        /// channel decides how null is handled.
        /// </summary>
        public IAsyncResult BeginSend(Message message, TimeSpan timeout, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginSend(message == null ? message : Compressor.CompressMessage(message), timeout, callback, state);
        }

        public IAsyncResult BeginSend(Message message, AsyncCallback callback, object state)
        {
            return InnerChannel.BeginSend(message == null ? message : Compressor.CompressMessage(message), callback, state);
        }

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
