/*
 * Wraps one HttpClient created per instance. GetStringAsync passes straight through, and disposing
 * the wrapper disposes the client.
 */
using System.Net.Http;
using System.Threading.Tasks;
using JetBrains.Annotations;

namespace Playable.Application.Web {
    [UsedImplicitly]
    internal class HttpClientWrapper : IHttpClientWrapper {
        private readonly HttpClient _httpClient;

        public HttpClientWrapper() => _httpClient = new HttpClient();

        public void Dispose() => _httpClient.Dispose();

        public Task<string> GetStringAsync(string url) =>
            _httpClient.GetStringAsync(url);
    }
}
