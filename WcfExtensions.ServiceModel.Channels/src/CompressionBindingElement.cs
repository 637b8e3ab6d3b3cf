using System.ServiceModel.Channels;

namespace WcfExtensions.ServiceModel.Channels
{
    /// <summary>
    /// Binding element that puts a compression layer over the rest of the binding: the client side
    /// through CompressionChannelFactory, the service side through CompressionChannelListener.
    /// </summary>
    public class CompressionBindingElement : BindingElement
    {
        public CompressionBindingElement()
        {
            Algorithm = CompressionAlgorithm.GZip;
            Level = CompressionLevel.Optimal;
        }

        protected CompressionBindingElement(CompressionBindingElement other)
            : base(other)
        {
            Algorithm = other.Algorithm;
            Level = other.Level;
        }

        public CompressionAlgorithm Algorithm { get; set; }

        public CompressionLevel Level { get; set; }

        public override BindingElement Clone()
        {
            return new CompressionBindingElement(this);
        }

        public override T GetProperty<T>(BindingContext context)
        {
            return context.GetInnerProperty<T>();
        }

        public override bool CanBuildChannelFactory<TChannel>(BindingContext context)
        {
            return context.CanBuildInnerChannelFactory<TChannel>();
        }

        public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
        {
            return new CompressionChannelFactory<TChannel>(this, context);
        }

        public override bool CanBuildChannelListener<TChannel>(BindingContext context)
        {
            return (typeof(TChannel) == typeof(IDuplexChannel) || typeof(TChannel) == typeof(IDuplexSessionChannel))
                && context.CanBuildInnerChannelListener<TChannel>();
        }

        public override IChannelListener<TChannel> BuildChannelListener<TChannel>(BindingContext context)
        {
            return new CompressionChannelListener<TChannel>(this, context);
        }
    }
}
