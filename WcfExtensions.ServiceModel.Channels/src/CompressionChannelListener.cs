using System;
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    /// <summary>
    /// Service side of the compression layer. Each channel the inner listener accepts is wrapped in
    /// a compression channel of the same shape; only the duplex shapes are supported.
    /// </summary>
    sealed class CompressionChannelListener<TChannelShape> : ChannelListenerBase<TChannelShape>
        where TChannelShape : class, IChannel
    {
        private readonly IChannelListener<TChannelShape> _innerListener;
        private readonly CompressionLevel _compressionLevel;
        private readonly CompressionAlgorithm _compressionAlgorithm;

        internal CompressionChannelListener(CompressionBindingElement bindingElement, BindingContext context)
            : base(context.Binding)
        {
            _compressionLevel = bindingElement.Level;
            _compressionAlgorithm = bindingElement.Algorithm;
            _innerListener = context.BuildInnerChannelListener<TChannelShape>();
        }

        public CompressionLevel Level
        {
            get { return _compressionLevel; }
        }

        public CompressionAlgorithm Algorithm
        {
            get { return _compressionAlgorithm; }
        }

        public override Uri Uri
        {
            get { return _innerListener.Uri; }
        }

        /// <summary>
        /// A null channel from the inner listener (it is closing) is returned as null.
        /// </summary>
        private TChannelShape WrapChannel(TChannelShape innerChannel)
        {
            if (innerChannel == null)
            {
                return null;
            }
            if (typeof(TChannelShape) == typeof(IDuplexSessionChannel))
            {
                return (TChannelShape)(object)new CompressionDuplexSessionChannel(this, (IDuplexSessionChannel)innerChannel);
            }
            if (typeof(TChannelShape) == typeof(IDuplexChannel))
            {
                return (TChannelShape)(object)new CompressionDuplexChannel<IDuplexChannel>(this, (IDuplexChannel)innerChannel);
            }

            throw new NotSupportedException(string.Format("Unsupported channel type {0} passed to channel listener.", typeof(TChannelShape)));
        }

        protected override TChannelShape OnAcceptChannel(TimeSpan timeout)
        {
            return WrapChannel(_innerListener.AcceptChannel(timeout));
        }

        protected override IAsyncResult OnBeginAcceptChannel(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerListener.BeginAcceptChannel(timeout, callback, state);
        }

        protected override TChannelShape OnEndAcceptChannel(IAsyncResult result)
        {
            return WrapChannel(_innerListener.EndAcceptChannel(result));
        }

        protected override bool OnWaitForChannel(TimeSpan timeout)
        {
            return _innerListener.WaitForChannel(timeout);
        }

        protected override IAsyncResult OnBeginWaitForChannel(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerListener.BeginWaitForChannel(timeout, callback, state);
        }

        protected override bool OnEndWaitForChannel(IAsyncResult result)
        {
            return _innerListener.EndWaitForChannel(result);
        }

        public override T GetProperty<T>()
        {
            return _innerListener.GetProperty<T>();
        }

        protected override void OnAbort()
        {
            _innerListener.Abort();
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            _innerListener.Open(timeout);
        }

        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerListener.BeginOpen(timeout, callback, state);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            _innerListener.EndOpen(result);
        }

        protected override void OnClose(TimeSpan timeout)
        {
            _innerListener.Close(timeout);
        }

        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerListener.BeginClose(timeout, callback, state);
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            _innerListener.EndClose(result);
        }
    }
}
