/*
 * Exercises the compression binding element over real loopback sockets. Each test builds
 * CustomBindings in which the compression element, when present, sits ahead of the text encoder
 * and transport, then opens a net.tcp duplex session or an HTTP request/reply pair and checks what
 * arrives. WithSession runs the lifecycle the duplex tests share: it opens listener and factory,
 * accepts the server channel on a pool task while the client sends one repetitive hello message,
 * runs the test body, then closes everything. Pairing a compressing end with a plain one exposes
 * the wire form, which the tests decompress by hand through MessageCompressor. A custom odd
 * transport covers unsupported channel shapes and the release of the inner factory.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading.Tasks;
using WcfExtensions.ServiceModel.Channels;
using Xunit;
using CompressionLevel = WcfExtensions.ServiceModel.Channels.CompressionLevel;

namespace Jaltavio.Tests
{
    public class CompressionChannelTests
    {
        /// <summary>
        /// Shared by every open, send, receive and close, so a stuck socket fails the test instead
        /// of hanging it.
        /// </summary>
        private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        /// <summary>
        /// 200 copies of a 13-character phrase, 2600 characters in all, repetitive enough that
        /// compression shrinks it measurably.
        /// </summary>
        private static readonly string Repetitive = string.Concat(System.Linq.Enumerable.Repeat("compress me, ", 200));

        /// <summary>
        /// Port 0 makes the OS pick an unused loopback port, which is read from the bound endpoint
        /// and released on Stop for the caller to bind.
        /// </summary>
        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// A non-null compression element is inserted at index 0, above the encoder, so it handles
        /// messages before they are encoded; passing null gives the plain binding that the tests
        /// pair with a compressing one.
        /// </summary>
        private static CustomBinding Binding(CompressionBindingElement compression, TransportBindingElement transport)
        {
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(), transport);
            if (compression != null) binding.Elements.Insert(0, compression);
            return binding;
        }

        /// <summary>
        /// Opens a net.tcp duplex session between two bindings on 127.0.0.1 and hands both ends to
        /// the test; the server channel is accepted on its own thread.
        /// </summary>
        private static void WithSession(CustomBinding clientBinding, CustomBinding serverBinding, Action<IDuplexSessionChannel, IDuplexSessionChannel> test)
        {
            // A fresh port per call lets a test run several sessions, each binding anew.
            var uri = new Uri("net.tcp://127.0.0.1:" + FreePort() + "/compression");
            var listener = serverBinding.BuildChannelListener<IDuplexSessionChannel>(uri, new BindingParameterCollection());
            listener.Open(Timeout);
            var factory = clientBinding.BuildChannelFactory<IDuplexSessionChannel>(new BindingParameterCollection());
            factory.Open(Timeout);
            try
            {
                // AcceptChannel blocks until the client connects, so it runs on a pool task while
                // this thread opens the client; reading Result afterwards waits for the server
                // channel to be open.
                var accepted = Task.Run(() =>
                {
                    var channel = listener.AcceptChannel(Timeout);
                    channel.Open(Timeout);
                    return channel;
                });
                var client = factory.CreateChannel(new EndpointAddress(uri));
                client.Open(Timeout);
                // Every session starts with this message, so each test body's first server.Receive
                // yields the urn:test/hello action with the repetitive body.
                client.Send(Message.CreateMessage(clientBinding.MessageVersion, "urn:test/hello", Repetitive), Timeout);
                var server = accepted.Result;
                test(client, server);
                // Channels close only when the test body returns normally; if an assertion throws,
                // the finally block still closes the factory and the listener.
                client.Close(Timeout);
                server.Close(Timeout);
            }
            finally
            {
                factory.Close(Timeout);
                listener.Close(Timeout);
            }
        }

        [Theory]
        [InlineData(CompressionAlgorithm.GZip)]
        [InlineData(CompressionAlgorithm.Deflate)]
        public void DuplexSessionCarriesMessagesBothWays(CompressionAlgorithm algorithm)
        {
            // One binding serves both ends, so the client compresses the request and the server
            // decompresses it, and the reply goes the other way; the theory runs this for GZip and
            // for Deflate.
            var binding = Binding(new CompressionBindingElement { Algorithm = algorithm }, new TcpTransportBindingElement());
            WithSession(binding, binding, (client, server) =>
            {
                var request = server.Receive(Timeout);
                Assert.Equal("urn:test/hello", request.Headers.Action);
                Assert.Equal(Repetitive, request.GetBody<string>());

                server.Send(Message.CreateMessage(binding.MessageVersion, "urn:test/reply", "hello back"), Timeout);
                var reply = client.Receive(Timeout);
                Assert.Equal("urn:test/reply", reply.Headers.Action);
                Assert.Equal("hello back", reply.GetBody<string>());
            });
        }

        [Fact]
        public void WhatCrossesTheTransportIsCompressed()
        {
            var compressing = Binding(new CompressionBindingElement { Algorithm = CompressionAlgorithm.Deflate }, new TcpTransportBindingElement());
            var plain = Binding(null, new TcpTransportBindingElement());
            WithSession(compressing, plain, (client, server) =>
            {
                // The plain server gets the message exactly as the client's element left it; a
                // buffered copy is taken because a Message body can be read only once, and the
                // checks below need it three times.
                var crossed = server.Receive(Timeout).CreateBufferedCopy(int.MaxValue);
                // Text length of the same message built without compression, for comparison with
                // the compressed form.
                int plainSize = Message.CreateMessage(plain.MessageVersion, "urn:test/hello", Repetitive).ToString().Length;
                Assert.True(crossed.CreateMessage().ToString().Length < plainSize);
                // The compressed body cannot be read as a string: GetBody throws a
                // SerializationException, and its text is checked not to be the original payload.
                Assert.NotEqual(Repetitive, Assert.Throws<System.Runtime.Serialization.SerializationException>(() => crossed.CreateMessage().GetBody<string>()).Message);

                // Decompressing by hand recovers the action and body the client sent.
                var original = MessageCompressor.DecompressMessage(crossed.CreateMessage());
                Assert.Equal("urn:test/hello", original.Headers.Action);
                Assert.Equal(Repetitive, original.GetBody<string>());
            });
        }

        [Fact]
        public void SettingsOnTheElementReachClientAndServiceChannels()
        {
            var element = new CompressionBindingElement { Algorithm = CompressionAlgorithm.Deflate, Level = CompressionLevel.Fastest };
            var compressing = Binding(element, new TcpTransportBindingElement());
            var plain = Binding(null, new TcpTransportBindingElement());
            // Reads the header that marks a compressed message; its string value names the
            // algorithm used.
            Func<Message, string> algorithmOf = m => m.Headers.GetHeader<string>(MessageCompressor.HeaderName, MessageCompressor.HeaderNamespace);
            // A compressing client to a plain server checks the client-side channel applies the
            // element's algorithm.
            WithSession(compressing, plain, (client, server) => Assert.Equal("Deflate", algorithmOf(server.Receive(Timeout))));
            // The reversed pairing checks the service-side channel compresses its reply, which the
            // plain client receives with the header intact.
            WithSession(plain, compressing, (client, server) =>
            {
                // Drains the session's opening hello before replying.
                server.Receive(Timeout);
                server.Send(Message.CreateMessage(plain.MessageVersion, "urn:test/reply", Repetitive), Timeout);
                Assert.Equal("Deflate", algorithmOf(client.Receive(Timeout)));
            });

            // Mono's System.IO.Compression ignores the level, so it is read where the channels get it.
            var context = new BindingContext(compressing, new BindingParameterCollection());
            // Level is read where the factory and the listener receive it from the element.
            var factory = (CompressionChannelFactory<IDuplexSessionChannel>)element.BuildChannelFactory<IDuplexSessionChannel>(context);
            Assert.Equal(CompressionLevel.Fastest, factory.Level);
            // A BindingContext is consumed as elements build from it, so the listener gets a new
            // one.
            context = new BindingContext(compressing, new BindingParameterCollection());
            var listener = (CompressionChannelListener<IDuplexSessionChannel>)element.BuildChannelListener<IDuplexSessionChannel>(context);
            Assert.Equal(CompressionLevel.Fastest, listener.Level);
        }

        [Fact]
        public void RequestChannelCompressesTheRequestAndDecompressesTheReply()
        {
            var uri = new Uri("http://127.0.0.1:" + FreePort() + "/compression/");
            var plain = Binding(null, new HttpTransportBindingElement());
            var listener = plain.BuildChannelListener<IReplyChannel>(uri, new BindingParameterCollection());
            listener.Open(Timeout);
            // The service is plain HTTP and does compression by hand: it checks that the request
            // carries the header, decompresses it, and answers with a Deflate-compressed echo,
            // which the client channel must decompress before its body reads "echo: ping".
            var service = Task.Run(() =>
            {
                var channel = listener.AcceptChannel(Timeout);
                channel.Open(Timeout);
                var context = channel.ReceiveRequest(Timeout);
                // FindHeader returns -1 when the header is absent, so this asserts that the
                // request arrived compressed.
                Assert.NotEqual(-1, context.RequestMessage.Headers.FindHeader(MessageCompressor.HeaderName, MessageCompressor.HeaderNamespace));
                var request = MessageCompressor.DecompressMessage(context.RequestMessage);
                var reply = Message.CreateMessage(plain.MessageVersion, "urn:test/reply", "echo: " + request.GetBody<string>());
                context.Reply(new MessageCompressor(CompressionAlgorithm.Deflate, CompressionLevel.Fastest).CompressMessage(reply), Timeout);
                context.Close(Timeout);
                channel.Close(Timeout);
            });

            // The client element is left at its defaults, with no algorithm or level set.
            var compressing = Binding(new CompressionBindingElement(), new HttpTransportBindingElement());
            var factory = compressing.BuildChannelFactory<IRequestChannel>(new BindingParameterCollection());
            factory.Open(Timeout);
            try
            {
                var client = factory.CreateChannel(new EndpointAddress(uri));
                client.Open(Timeout);
                var answer = client.Request(Message.CreateMessage(compressing.MessageVersion, "urn:test/hello", "ping"), Timeout);
                Assert.Equal("urn:test/reply", answer.Headers.Action);
                Assert.Equal("echo: ping", answer.GetBody<string>());
                // Wait rethrows, inside an AggregateException, any assertion that failed on the
                // service thread; its bool result is not checked.
                service.Wait(Timeout);
                client.Close(Timeout);
            }
            finally
            {
                factory.Close(Timeout);
                listener.Close(Timeout);
            }
        }

        /// <summary>
        /// Adds nothing to IChannel, giving a channel shape that no compression channel type
        /// matches.
        /// </summary>
        public interface IOddChannel : IChannel
        {
        }

        /// <summary>
        /// A transport whose channels have a shape that no compression channel wraps.
        /// </summary>
        private class OddTransport : TransportBindingElement
        {
            public override string Scheme { get { return "odd"; } }

            public override BindingElement Clone() { return new OddTransport(); }

            /// <summary>
            /// Only IOddChannel factories are offered, so this transport builds nothing but that
            /// shape.
            /// </summary>
            public override bool CanBuildChannelFactory<TChannel>(BindingContext context) { return typeof(TChannel) == typeof(IOddChannel); }

            /// <summary>The factory built last, to see what the compression factory does with it.</summary>
            public static OddFactory Built;

            /// <summary>
            /// Stores the factory in the static Built so the release test can check its state after
            /// the compression factory wraps it; each build overwrites it.
            /// </summary>
            public override IChannelFactory<TChannel> BuildChannelFactory<TChannel>(BindingContext context)
            {
                return (IChannelFactory<TChannel>)(Built = new OddFactory(context.Binding));
            }
        }

        /// <summary>
        /// Synchronous open does nothing and asynchronous open throws; each created channel is an
        /// OddChannel owned by this factory.
        /// </summary>
        private class OddFactory : ChannelFactoryBase<IOddChannel>
        {
            public OddFactory(IDefaultCommunicationTimeouts timeouts) : base(timeouts) { }

            protected override IOddChannel OnCreateChannel(EndpointAddress address, Uri via) { return new OddChannel(this); }

            protected override void OnOpen(TimeSpan timeout) { }

            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }

            protected override void OnEndOpen(IAsyncResult result) { }
        }

        /// <summary>
        /// The synchronous lifecycle steps do nothing, and BeginOpen and BeginClose throw.
        /// </summary>
        private class OddChannel : ChannelBase, IOddChannel
        {
            public OddChannel(ChannelManagerBase manager) : base(manager) { }

            protected override void OnAbort() { }

            protected override void OnClose(TimeSpan timeout) { }

            protected override void OnOpen(TimeSpan timeout) { }

            protected override IAsyncResult OnBeginClose(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }

            protected override IAsyncResult OnBeginOpen(TimeSpan timeout, AsyncCallback callback, object state) { throw new NotSupportedException(); }

            protected override void OnEndClose(IAsyncResult result) { }

            protected override void OnEndOpen(IAsyncResult result) { }
        }

        [Fact]
        public void ShapeTheFactoryDoesNotHandleThrowsWhenTheChannelIsCreated()
        {
            // Building the factory and opening it both succeed for the odd shape; only
            // CreateChannel is expected to throw NotSupportedException.
            var binding = new CustomBinding(new CompressionBindingElement(), new OddTransport());
            var factory = binding.BuildChannelFactory<IOddChannel>(new BindingParameterCollection());
            factory.Open();
            Assert.Throws<NotSupportedException>(() => factory.CreateChannel(new EndpointAddress("odd://127.0.0.1/")));
        }

        [Fact]
        public void ClosingOrAbortingTheFactoryReleasesTheTransportFactory()
        {
            var binding = new CustomBinding(new CompressionBindingElement(), new OddTransport());
            // Three ways of releasing the compression factory: synchronous close, BeginClose
            // paired with EndClose, and abort; each must leave the wrapped transport factory
            // Closed.
            foreach (Action<IChannelFactory> release in new Action<IChannelFactory>[] { f => f.Close(Timeout), f => f.EndClose(f.BeginClose(Timeout, null, null)), f => f.Abort() })
            {
                // Each pass builds a new factory, so Built points at the one wrapped in this pass.
                var factory = binding.BuildChannelFactory<IOddChannel>(new BindingParameterCollection());
                factory.Open(Timeout);
                release(factory);
                Assert.Equal(CommunicationState.Closed, OddTransport.Built.State);
            }
        }

        [Fact]
        public void MessageThatWasNeverCompressedComesBackUnchanged()
        {
            // A message without the compression header must come back as the very same instance.
            var message = Message.CreateMessage(MessageVersion.Default, "urn:test/plain", "as is");
            Assert.Same(message, MessageCompressor.DecompressMessage(message));
        }
    }
}
