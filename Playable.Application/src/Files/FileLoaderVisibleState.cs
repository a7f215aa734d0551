/*
 * What the file loader shows the user: nothing, cloud, loading or alert.
 */
namespace Playable.Application.Files
{
    public enum FileLoaderVisibleState
    {
        None,
        Cloud,
        Loading,
        Alert
    }
}
