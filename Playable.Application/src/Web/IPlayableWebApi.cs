/*
 * Asks for the latest update version, given this app's version, and returns a System.Version
 * asynchronously.
 */
using System.Threading.Tasks;

namespace Playable.Application.Web
{
    public interface IPlayableWebApi
    {
        Task<System.Version> GetLatestUpdateVersion(System.Version thisVersion);
    }
}
