/*
 * Builds channels that compress their traffic. It asks the next binding element for an inner
 * factory, creates an inner channel through it, and wraps that channel in the compression class
 * that matches TChannelShape. The binding element's algorithm and level are copied once here, and
 * each wrapped channel's constructor later reads them through the Level and Algorithm properties.
 * Opening, closing, aborting and property queries are passed to the inner factory. Close and abort
 * first run the base class logic, which closes or aborts the channels this factory has created.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    sealed class CompressionChannelFactory<TChannelShape> : ChannelFactoryBase<TChannelShape>
    {
        private readonly IChannelFactory<TChannelShape> _innerFactory;
        private readonly CompressionLevel _compressionLevel;
        private readonly CompressionAlgorithm _compressionAlgorithm;

        /// <summary>
        /// The inner factory is built at construction, so the rest of the binding stack below this
        /// element exists before the factory is opened.
        /// </summary>
        internal CompressionChannelFactory(CompressionBindingElement bindingElement, BindingContext context)
            : base(context.Binding)
        {
            _compressionLevel = bindingElement.Level;
            _compressionAlgorithm = bindingElement.Algorithm;
            _innerFactory = context.BuildInnerChannelFactory<TChannelShape>();
        }

        public CompressionLevel Level
        {
            get { return _compressionLevel; }
        }

        public CompressionAlgorithm Algorithm
        {
            get { return _compressionAlgorithm; }
        }

        /// <summary>
        /// Only the six shapes below are handled. Any other TChannelShape throws
        /// NotSupportedException when a channel is created, not when the factory is built. The
        /// casts to TChannelShape go through object because a class cannot be cast directly to a
        /// generic parameter.
        /// </summary>
        private TChannelShape WrapChannel(TChannelShape innerChannel)
        {
            // A null inner channel from the inner factory is reported as ArgumentNullException
            // rather than wrapped.
            if (innerChannel == null)
            {
                throw new ArgumentNullException("innerChannel");
            }

            if (typeof(TChannelShape) == typeof(IOutputChannel))
            {
                return (TChannelShape)(object)new CompressionOutputChannel<IOutputChannel>(this, (IOutputChannel)innerChannel);
            }
            if (typeof(TChannelShape) == typeof(IRequestChannel))
            {
                return (TChannelShape)(object)new CompressionRequestChannel<IRequestChannel>(this, (IRequestChannel)innerChannel);
            }
            if (typeof(TChannelShape) == typeof(IOutputSessionChannel))
            {
                return (TChannelShape)(object)new CompressionOutputSessionChannel(this, (IOutputSessionChannel)innerChannel);
            }
            if (typeof(TChannelShape) == typeof(IRequestSessionChannel))
            {
                return (TChannelShape)(object)new CompressionRequestSessionChannel(this, (IRequestSessionChannel)innerChannel);
            }
            if (typeof(TChannelShape) == typeof(IDuplexChannel))
            {
                return (TChannelShape)(object)new CompressionDuplexChannel<IDuplexChannel>(this, (IDuplexChannel)innerChannel);
            }
            if (typeof(TChannelShape) == typeof(IDuplexSessionChannel))
            {
                return (TChannelShape)(object)new CompressionDuplexSessionChannel(this, (IDuplexSessionChannel)innerChannel);
            }

            throw new NotSupportedException(string.Format("Unsupported channel type {0} passed to channel factory.", typeof(TChannelShape)));
        }

        /// <summary>
        /// Each call creates one inner channel for the same address and via and returns it wrapped,
        /// so the caller only ever holds the compression wrapper.
        /// </summary>
        protected override TChannelShape OnCreateChannel(EndpointAddress address, Uri via)
        {
            var innerChannel = _innerFactory.CreateChannel(address, via);
            return WrapChannel(innerChannel);
        }


        #region ICommunicationObject


        protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state)
        {
            return _innerFactory.BeginOpen(timeout, callback, state);
        }

        protected override void OnEndOpen(IAsyncResult result)
        {
            _innerFactory.EndOpen(result);
        }

        protected override void OnOpen(TimeSpan timeout)
        {
            _innerFactory.Open(timeout);
        }

        /// <summary>
        /// The base close runs first, so the channels made by this factory are closed before the
        /// inner factory that produced them.
        /// </summary>
        protected override void OnClose(TimeSpan timeout)
        {
            base.OnClose(timeout);
            _innerFactory.Close(timeout);
        }

        /// <summary>
        /// Here too the base close runs before the inner factory's, but it runs synchronously on
        /// the calling thread; only the inner factory's close is asynchronous.
        /// </summary>
        protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state)
        {
            base.OnClose(timeout);
            return _innerFactory.BeginClose(timeout, callback, state);
        }

        protected override void OnEndClose(IAsyncResult result)
        {
            _innerFactory.EndClose(result);
        }

        /// <summary>
        /// Aborts the created channels through the base class first, then aborts the inner factory.
        /// </summary>
        protected override void OnAbort()
        {
            base.OnAbort();
            _innerFactory.Abort();
        }

        #endregion

        /// <summary>
        /// Property queries reach only the inner factory.
        /// </summary>
        public override T GetProperty<T>()
        {
            return _innerFactory.GetProperty<T>();
        }
    }
}
