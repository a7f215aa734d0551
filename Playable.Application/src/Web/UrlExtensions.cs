/*
 * Adds the query parameter developer=developer to a URL and returns the resulting Url.
 */
using Flurl;


namespace Playable.Application.Web {
    internal static class UrlExtensions {
        public static Url SetIsDeveloperRequest(this Url url) => 
            url.SetQueryParams(new { developer = "developer" });
    }
}
