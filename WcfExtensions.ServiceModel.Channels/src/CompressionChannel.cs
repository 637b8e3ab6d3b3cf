/*
 * Wraps an inner WCF channel of a given shape so that derived channels can compress outgoing
 * messages and decompress incoming ones. Every lifecycle call (open, close and abort, both
 * synchronous and asynchronous) and every property query goes straight to the inner channel. The
 * constructor reads the compression algorithm and level from whichever channel manager created the
 * channel. Each channel therefore holds its own MessageCompressor, built once and used by all of
 * its sends.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    abstract class CompressionChannel<TChannelShape> : ChannelBase
        where TChannelShape : class, IChannel
    {
        private readonly MessageCompressor _compressor;
        private readonly TChannelShape _innerChannel;

        protected CompressionChannel(ChannelManagerBase channelManager, TChannelShape innerChannel)
            : base(channelManager)
        {
            if (innerChannel == null) throw new ArgumentNullException("innerChannel");

            _innerChannel = innerChannel;

            // A channel comes either from CompressionChannelFactory on the sending side or,
            // failing that, is taken to come from a CompressionChannelListener. Any other manager
            // makes the cast below throw InvalidCastException.
            var factory = channelManager as CompressionChannelFactory<TChannelShape>;
            if (factory != null)
            {
                _compressor = new MessageCompressor(factory.Algorithm, factory.Level);
            }
            else
            {
                var listener = (CompressionChannelListener<TChannelShape>)channelManager;
                _compressor = new MessageCompressor(listener.Algorithm, listener.Level);
            }
        }

        protected TChannelShape InnerChannel
        {
            get { return _innerChannel; }
        }

        protected MessageCompressor Compressor
        {
            get { return _compressor; }
        }

        /// <summary>
        /// Properties are looked up only on the inner channel, so this wrapper exposes none of its
        /// own.
        /// </summary>
        public override T GetProperty<T>()
        {
            return _innerChannel.GetProperty<T>();
        }

        protected override void OnAbort()
        {
            _innerChannel.Abort();
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerChannel.BeginClose(timeout, callback, state);
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerChannel.BeginOpen(timeout, callback, state);
        }

        protected override void OnClose(TimeSpan timeout)
        {
            _innerChannel.Close(timeout);
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            _innerChannel.EndClose(result);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            _innerChannel.EndOpen(result);
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            _innerChannel.Open(timeout);
        }
    }
}
