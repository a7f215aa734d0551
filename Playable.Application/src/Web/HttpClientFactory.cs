/*
 * Returns a new HttpClientWrapper, with its own HttpClient, on every call.
 */
using JetBrains.Annotations;

namespace Playable.Application.Web {
    [UsedImplicitly]
    internal class HttpClientFactory : IHttpClientFactory {
        public IHttpClientWrapper GetNew() =>
            new HttpClientWrapper();
    }
}
