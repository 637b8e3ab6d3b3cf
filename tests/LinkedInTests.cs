/*
 * Checks the LinkedIn request builders by their exact output. The search builder writes its
 * criteria into an OAuthRequestBuilder, and the full RequestUrl is compared with a literal string.
 * The invite builder's XML is parsed and walked element by element. The expected strings pin down
 * several rules: parameter order, a space becoming %2B, keywords being merged into one parameter,
 * and when search-location-type is added.
 */
using System.IO;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Jaltavio.LinkedIn.Core;
using Jaltavio.OAuth.Core;
using Xunit;

namespace Jaltavio.Tests
{
    public class LinkedInTests
    {
        private const string Url = "https://api.linkedin.example/v1/people-search";

        /// <summary>
        /// A fresh request on the fixed Url each time, so the result is the whole URL, including
        /// the query the builder appended.
        /// </summary>
        private static string RequestOf(ILinkedInSearchRequestBuilder builder)
        {
            var request = new OAuthRequestBuilder(Url);
            builder.CreateRequest(request);
            return request.RequestUrl;
        }

        [Fact]
        public void PeopleSearchWritesItsCriteriaInCallOrder()
        {
            // Keywords are added before network and sort, yet the expected URL has them last,
            // joined into one "keywords=math%2Bpoetry" parameter.
            var builder = new LinkedInSearchRequestBuilder()
                .WithName("Ada Lovelace").FromCompany("Analytical Engines").WithTitle("Programmer")
                .FromCountry("gb").WithKeyword("math").WithKeyword("poetry")
                .FromNetwork(LinkedInSearchNetworkTypes.Out).SortBy(LinkedInSearchSortTypes.Distance);

            // "search-location-type=I" appears here because a country code was given.
            Assert.Equal(Url + "?name=Ada%2BLovelace&company=Analytical%2BEngines&title=Programmer&country-code=gb"
                + "&network=out&sort-criteria=distance&search-location-type=I&keywords=math%2Bpoetry", RequestOf(builder));
        }

        [Fact]
        public void LocationTypeIsSentOnlyWithAPostalOrCountryCode()
        {
            Assert.Equal(Url + "?postal-code=SW1A&search-location-type=I", RequestOf(new LinkedInSearchRequestBuilder().WithPostalCode("SW1A")));
            // A title alone adds no location type.
            Assert.Equal(Url + "?title=Engineer", RequestOf(new LinkedInSearchRequestBuilder().WithTitle("Engineer")));
        }

        [Fact]
        public void BuilderStateSurvivesADataContractRoundTrip()
        {
            var serializer = new DataContractSerializer(typeof(LinkedInSearchRequestBuilder));
            var original = new LinkedInSearchRequestBuilder().WithCurrentCompany("Acme Inc").WithKeyword("wcf");
            var stream = new MemoryStream();
            serializer.WriteObject(stream, original);

            // Rewound so ReadObject starts from the beginning of the written XML.
            stream.Position = 0;
            var copy = (LinkedInSearchRequestBuilder)serializer.ReadObject(stream);
            Assert.Equal(RequestOf(original), RequestOf(copy));

            // Paging has no setter; it arrives only through serialized state.
            var xml = XDocument.Parse(System.Text.Encoding.UTF8.GetString(stream.ToArray()));
            // The elements sit in the data contract namespace, so the lookups need it; without it
            // Element returns null.
            XNamespace ns = xml.Root.Name.Namespace;
            xml.Root.Element(ns + "_start").ReplaceWith(new XElement(ns + "_start", 10));
            xml.Root.Element(ns + "_count").ReplaceWith(new XElement(ns + "_count", 25));
            // The start and count values appear after keywords as "start=10&count=25" when the
            // edited XML is read back.
            var paged = (LinkedInSearchRequestBuilder)serializer.ReadObject(xml.CreateReader());
            Assert.Equal(Url + "?current-company=Acme%2BInc&keywords=wcf&start=10&count=25", RequestOf(paged));
        }

        [Fact]
        public void InvitationIsAddressedByIdOrByEmailAndNames()
        {
            // Id and the email and names are all set; the two CreateRequest calls show which ones
            // win.
            var invite = new LinkedInInviteRequestBuilder
            {
                Id = "abc123", Email = "ada@mailhost.example", FirstName = "Ada", LastName = "Lovelace",
                Subject = "Join me", Body = "Let's connect", AuthType = "NAME_SEARCH", AuthValue = "42:xyz"
            };
            var byId = XDocument.Parse(invite.CreateRequest()).Root;
            var person = byId.Element("recipients").Element("recipient").Element("person");
            Assert.Equal("/people/id=abc123", (string)person.Attribute("path"));
            // With an Id the person element is just a path; the names are left out.
            Assert.False(person.HasElements);
            Assert.Equal("Join me", (string)byId.Element("subject"));
            Assert.Equal("Let's connect", (string)byId.Element("body"));
            var authorization = byId.Element("item-content").Element("invitation-request").Element("authorization");
            Assert.Equal("NAME_SEARCH", (string)authorization.Element("name"));
            Assert.Equal("42:xyz", (string)authorization.Element("value"));

            // Clearing Id switches to addressing by email, with first-name and last-name children.
            invite.Id = null;
            person = XDocument.Parse(invite.CreateRequest()).Root.Element("recipients").Element("recipient").Element("person");
            Assert.Equal("/people/email=ada@mailhost.example", (string)person.Attribute("path"));
            Assert.Equal("Ada", (string)person.Element("first-name"));
            Assert.Equal("Lovelace", (string)person.Element("last-name"));
        }
    }
}
