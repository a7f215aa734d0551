/*
 * Hands out HTTP client wrappers through GetNew; each wrapper is disposable.
 */
namespace Playable.Application.Web
{
    public interface IHttpClientFactory
    {
        IHttpClientWrapper GetNew();
    }
}
