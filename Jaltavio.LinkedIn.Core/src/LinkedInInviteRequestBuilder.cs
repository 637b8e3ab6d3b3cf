/*
 * Turns the properties set on this object into an XML mailbox-item request for one recipient and
 * returns it as a string. CreateRequest reads the properties only when it is called, so they must
 * be set first. The recipient is chosen by Id when Id is non-empty, and otherwise by Email with
 * first and last name. The request always asks for a connection of type friend and carries the
 * AuthType and AuthValue pair.
 */
using System.Text;
using System.Xml;
using System.IO;

namespace Jaltavio.LinkedIn.Core {
    /// <summary>
    /// LinkedIn invitation request builder.
    /// </summary>
    public class LinkedInInviteRequestBuilder {
        /// <summary>
        /// Email.
        /// </summary>
        public string Email { get; set; }

        /// <summary>
        /// First name.
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Last name.
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Profile Id
        /// </summary>
        public string Id { get; set; }

        public string Subject { get; set; }

        public string Body { get; set; }

        public string AuthType { get; set; }

        public string AuthValue { get; set; }

        /// <summary>
        /// Builds the invitation request.
        /// </summary>
        public string CreateRequest() {
            var builder = new StringBuilder();
            var settings = new XmlWriterSettings()
            {
                Encoding = Encoding.UTF8,
            };

            // Disposing the writer at the end of this block flushes its buffered output into
            // builder, which is why the string is read only after the block closes.
            using (var writer = XmlWriter.Create(new StringWriter(builder), settings)) {
                writer.WriteStartDocument();
                writer.WriteStartElement("mailbox-item");
                writer.WriteStartElement("recipients");
                writer.WriteStartElement("recipient");
                writer.WriteStartElement("person");
                // Id takes precedence: with Id "abc" the path is "/people/id=abc" and Email,
                // FirstName and LastName are ignored, while a null or empty Id falls back to the
                // email path.
                if (!string.IsNullOrEmpty(Id)) {
                    writer.WriteAttributeString("path", "/people/id=" + Id);
                }
                else {
                    writer.WriteAttributeString("path", "/people/email=" + Email);
                    writer.WriteElementString("first-name", FirstName);
                    writer.WriteElementString("last-name", LastName);
                }
                // Closes person, recipient and recipients in that order, so that subject and body
                // are written outside the recipients element.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteElementString("subject", Subject);
                writer.WriteElementString("body", Body);
                writer.WriteStartElement("item-content");
                writer.WriteStartElement("invitation-request");
                writer.WriteElementString("connect-type", "friend");
                writer.WriteStartElement("authorization");
                writer.WriteElementString("name", AuthType);
                writer.WriteElementString("value", AuthValue);
                // Closes authorization, invitation-request and item-content in turn, then the root
                // mailbox-item.
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndElement();
                writer.WriteEndDocument();
            }

            return builder.ToString();
        }
    }
}
