/*
 * A disposable wrapper exposing one asynchronous call that fetches a URL's content as a string.
 */
using System;
using System.Threading.Tasks;

namespace Playable.Application.Web
{
    public interface IHttpClientWrapper : IDisposable
    {
        Task<string> GetStringAsync(string url);
    }
}
