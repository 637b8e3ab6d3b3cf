/*
 * Wraps a WCF message so that its whole serialized form travels, compressed with GZip or Deflate,
 * as the byte-array body of a new message, and unwraps it again. CompressMessage writes the
 * original as text XML through a compression stream and adds a header naming the algorithm.
 * DecompressMessage reads that header, inflates the body and parses the XML back into a message.
 * An instance holds only the algorithm and level, and decompression is static.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.ServiceModel.Channels;
using System.Xml;

namespace WcfExtensions.ServiceModel.Channels
{
    /// <summary>
    /// Turns a message into one that carries the whole original message, compressed, as its body,
    /// and back. The compressed message keeps the original action and names its algorithm in a
    /// header, so the receiving side needs no settings of its own.
    /// </summary>
    public sealed class MessageCompressor
    {
        public const string HeaderName = "Compression";
        public const string HeaderNamespace = "urn:wcfextensions:compression";

        private readonly CompressionAlgorithm _algorithm;
        private readonly CompressionLevel _level;

        public MessageCompressor(CompressionAlgorithm algorithm, CompressionLevel level)
        {
            _algorithm = algorithm;
            _level = level;
        }

        public Message CompressMessage(Message message)
        {
            byte[] compressed;
            using (var buffer = new MemoryStream())
            {
                // The cast relies on both enums sharing values, so Fastest (1) becomes the
                // framework's Fastest; leaveOpen keeps buffer usable after this stream is
                // disposed.
                using (var stream = CreateStream(_algorithm, buffer, (System.IO.Compression.CompressionLevel)_level))
                using (var writer = XmlDictionaryWriter.CreateTextWriter(stream))
                {
                    message.WriteMessage(writer);
                }
                // Read only after the compression stream is disposed, because disposal writes its
                // final block.
                compressed = buffer.ToArray();
            }

            var result = Message.CreateMessage(message.Version, message.Headers.Action, compressed);
            // The header value is the enum member name, such as "Deflate", which DecompressMessage
            // parses back.
            result.Headers.Add(MessageHeader.CreateHeader(HeaderName, HeaderNamespace, _algorithm.ToString()));
            return result;
        }

        /// <summary>
        /// A message without the compression header was never compressed and is returned as it is.
        /// </summary>
        public static Message DecompressMessage(Message message)
        {
            int index = message.Headers.FindHeader(HeaderName, HeaderNamespace);
            if (index < 0) return message;

            // A header value that names no member makes Enum.Parse throw.
            var algorithm = (CompressionAlgorithm)Enum.Parse(typeof(CompressionAlgorithm), message.Headers.GetHeader<string>(index));
            var original = new MemoryStream();
            using (var stream = CreateStream(algorithm, new MemoryStream(message.GetBody<byte[]>())))
            {
                stream.CopyTo(original);
            }
            // Rewinds past the copy, which left the stream at its end, so the reader starts at the
            // first byte.
            original.Position = 0;

            var reader = XmlDictionaryReader.CreateTextReader(original, XmlDictionaryReaderQuotas.Max);
            // The maximum quotas and int.MaxValue header size put no reader limit on the restored
            // message.
            var result = Message.CreateMessage(reader, int.MaxValue, message.Version);
            // Carries the incoming message's properties over to the restored one.
            result.Properties.CopyProperties(message.Properties);
            return result;
        }

        private static Stream CreateStream(CompressionAlgorithm algorithm, Stream buffer, System.IO.Compression.CompressionLevel level)
        {
            // Every algorithm other than Deflate gets GZip.
            if (algorithm == CompressionAlgorithm.Deflate) return new DeflateStream(buffer, level, true);
            return new GZipStream(buffer, level, true);
        }

        private static Stream CreateStream(CompressionAlgorithm algorithm, Stream buffer)
        {
            if (algorithm == CompressionAlgorithm.Deflate) return new DeflateStream(buffer, CompressionMode.Decompress);
            return new GZipStream(buffer, CompressionMode.Decompress);
        }
    }
}
