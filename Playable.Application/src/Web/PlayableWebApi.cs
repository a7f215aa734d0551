/*
 * Asks a web endpoint for the latest update version within the caller's major version. The URL
 * comes from settings with the major number added as a query parameter, plus a developer flag in a
 * developer context. A fresh client is created and disposed for the single request. Any request
 * error, or a response that System.Version cannot parse, is logged and yields null.
 */
using Flurl;
using JetBrains.Annotations;
using Playable.Common.Logging;
using Playable.Application.Settings;
using System.Threading.Tasks;

namespace Playable.Application.Web {
    [UsedImplicitly]
    internal class PlayableWebApi : IPlayableWebApi {
        private readonly IApplicationSettings _applicationSettings;
        private readonly IHttpClientFactory _httpClientFactory;

        public PlayableWebApi(IApplicationSettings applicationSettings, IHttpClientFactory httpClientFactory) {
            _applicationSettings = applicationSettings;
            _httpClientFactory = httpClientFactory;
        }

        public async Task<System.Version> GetLatestUpdateVersion(System.Version thisVersion) {

            var url = _applicationSettings.LatestVersionApiUrl
                .SetQueryParams(new {
                    major = thisVersion.Major
                });

            if (_applicationSettings.IsDeveloperContext) {
                url = url.SetIsDeveloperRequest();
            }

            string result;

            try {
                // The using declaration disposes the client when the try block ends, which is
                // before the response is parsed.
                using var httpClient = _httpClientFactory.GetNew();

                result = await httpClient
                    .GetStringAsync(url)
                    .ConfigureAwait(false);
            }
            catch (System.Exception exception) {
                Log.Instance.Error(exception);
                return null;
            }

            if (System.Version.TryParse(result, out var version)) {
                return version;
            }

            Log.Instance.Error("Unable to parse version string " + result);

            return null;
        }
    }
}
