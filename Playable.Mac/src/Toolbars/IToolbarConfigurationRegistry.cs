/*
 * Looks up a toolbar item's configuration; ToolbarItem stays unconfigured when this returns null.
 */
using Playable.Mac.Controls;

namespace Playable.Mac.Toolbars
{
    public interface IToolbarConfigurationRegistry
    {
        ToolbarItemConfiguration GetConfigurationOrNull(ToolbarItem toolbarItem);
    }
}
