using Jaltavio.OAuth.Core;

namespace Jaltavio.LinkedIn.Core
{
    /// <summary>
    /// Fluent people-search builder; see <see cref="LinkedInSearchRequestBuilder"/>.
    /// </summary>
    public interface ILinkedInSearchRequestBuilder
    {
        ILinkedInSearchRequestBuilder WithKeyword(string keyword);

        ILinkedInSearchRequestBuilder WithName(string name);

        ILinkedInSearchRequestBuilder FromCompany(string company);

        ILinkedInSearchRequestBuilder WithCurrentCompany(string currentCompany);

        ILinkedInSearchRequestBuilder WithTitle(string title);

        ILinkedInSearchRequestBuilder WithCurrentTitle(string currentTitle);

        ILinkedInSearchRequestBuilder WithIndustryCode(string industryCode);

        ILinkedInSearchRequestBuilder FromCountry(string countryCode);

        ILinkedInSearchRequestBuilder WithPostalCode(string postalCode);

        ILinkedInSearchRequestBuilder FromNetwork(LinkedInSearchNetworkTypes networkType);

        ILinkedInSearchRequestBuilder SortBy(LinkedInSearchSortTypes sortCriteria);

        void CreateRequest(OAuthRequestBuilder request);
    }
}
