/*
 * Collects people-search criteria through chained calls and later writes them as query parameters
 * onto an OAuthRequestBuilder. The filter methods append to _query and WithKeyword appends to
 * _keywords, each returning the same instance so calls chain. CreateRequest then reads that
 * accumulated state in one pass, so it should be called after all criteria are added.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jaltavio.OAuth.Core;
using System.Runtime.Serialization;

namespace Jaltavio.LinkedIn.Core
{
    [DataContract]
    public class LinkedInSearchRequestBuilder : ILinkedInSearchRequestBuilder
    {
        [DataMember] private List<string> _keywords = new List<string>();
        /// <summary>
        /// An ordered list rather than a dictionary, so repeated calls such as WithName twice add
        /// two "name" parameters instead of replacing one.
        /// </summary>
        [DataMember] private List<KeyValuePair<string, string>> _query = new List<KeyValuePair<string, string>>();
        [DataMember] private int? _start = null;
        [DataMember] private int? _count = null;

        public LinkedInSearchRequestBuilder()
        {
            
        }

        public ILinkedInSearchRequestBuilder WithKeyword(string keyword)
        {
            // Stored as given; unlike the _query values, spaces inside a keyword are not turned
            // into '+' later.
            _keywords.Add(keyword);
            return this;
        }

        public ILinkedInSearchRequestBuilder WithName(string name)
        {
            _query.Add(new KeyValuePair<string, string>("name", name));
            return this;
        }

        public ILinkedInSearchRequestBuilder FromCompany(string company)
        {
            _query.Add(new KeyValuePair<string, string>("company", company));
            return this;
        }

        public ILinkedInSearchRequestBuilder WithCurrentCompany(string currentCompany)
        {
            _query.Add(new KeyValuePair<string, string>("current-company", currentCompany));
            return this;
        }

        public ILinkedInSearchRequestBuilder WithTitle(string title)
        {
            _query.Add(new KeyValuePair<string, string>("title", title));
            return this;
        }

        public ILinkedInSearchRequestBuilder WithCurrentTitle(string currentTitle)
        {
            _query.Add(new KeyValuePair<string, string>("current-title", currentTitle));
            return this;
        }

        public ILinkedInSearchRequestBuilder WithIndustryCode(string industryCode)
        {
            _query.Add(new KeyValuePair<string, string>("industry-code", industryCode));
            return this;
        }

        /// <summary>
        /// Country code. Use ISO 3166-1 2 letter country code.
        /// </summary>
        public ILinkedInSearchRequestBuilder FromCountry(string countryCode)
        {
            _query.Add(new KeyValuePair<string, string>("country-code", countryCode));
            return this;
        }

        public ILinkedInSearchRequestBuilder WithPostalCode(string postalCode)
        {
            _query.Add(new KeyValuePair<string, string>("postal-code", postalCode));
            return this;
        }

        public ILinkedInSearchRequestBuilder FromNetwork(LinkedInSearchNetworkTypes networkType)
        {
            // The enum member name is lowercased to form the value. For a value not defined in the
            // enum, Enum.GetName returns null and ToLower throws a NullReferenceException.
            _query.Add(new KeyValuePair<string, string>("network", Enum.GetName(typeof(LinkedInSearchNetworkTypes), networkType).ToLower()));
            return this;
        }

        public ILinkedInSearchRequestBuilder SortBy(LinkedInSearchSortTypes sortCriteria)
        {
            _query.Add(new KeyValuePair<string, string>("sort-criteria", Enum.GetName(typeof(LinkedInSearchSortTypes), sortCriteria).ToLower()));
            return this;
        }

        /// <summary>
        /// Writes parameters in a fixed order: the filter pairs with spaces turned into '+' (for
        /// example "new york" becomes "new+york"), then "search-location-type" set to "I" if a
        /// postal-code or country-code filter exists, then keywords joined by '+' (["c#", "oauth"]
        /// gives "c#+oauth"), then start and count if they hold values.
        /// </summary>
        public void CreateRequest(OAuthRequestBuilder request)
        {
            // add query params
            foreach (var pair in _query)
                request.AddParam(pair.Key, pair.Value.Replace(' ', '+'));

            // Determines whether a postal code, country code, or ip radius 
            // is used for location-based searching
            if (_query.Exists(kw => kw.Key == "postal-code" || kw.Key == "country-code"))
                request.AddParam("search-location-type", "I");

            // add keywords
            if (_keywords.Count > 0)
                request.AddParam("keywords", string.Join("+", _keywords.ToArray()));
            
            // add paging
            if (_start.HasValue) request.AddParam("start", _start.Value.ToString());
            if (_count.HasValue) request.AddParam("count", _count.Value.ToString());
            
        }
    }
}
