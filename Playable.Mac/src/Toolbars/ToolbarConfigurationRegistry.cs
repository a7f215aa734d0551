/*
 * Maps toolbar item identifiers to the icon and application command each item uses. The map is
 * built once in the constructor, and lookups go by the ToolbarItem's Identifier.
 */
using System.Collections.Generic;
using Playable.Application;
using Playable.Application.Commands;
using Playable.Mac.Controls;

namespace Playable.Mac.Toolbars
{
    /// <summary>
    /// The commands are taken from the application view model at construction, so a toolbar item
    /// refers to the same command instance for the life of the registry.
    /// </summary>
    public class ToolbarConfigurationRegistry : IToolbarConfigurationRegistry
    {
        public ToolbarConfigurationRegistry(IApplicationViewModel applicationViewModel)
        {
            // Keys must match the toolbar items' identifiers exactly. Duplicate keys in this
            // initializer would throw at construction, because it calls Dictionary.Add. Icon names
            // follow the pattern identifier plus "Icon", except AddTracks, whose icon is
            // "AddTrackIcon".
            _toolbarItemConfigurations = new Dictionary<string, ToolbarItemConfiguration>
            {
                // File menu...
                {"NewProject", new ToolbarItemConfiguration("NewProjectIcon", applicationViewModel.NewProjectCommand)},
                {"OpenProject", new ToolbarItemConfiguration("OpenProjectIcon", applicationViewModel.OpenProjectCommand)},
                {"AddTracks", new ToolbarItemConfiguration("AddTrackIcon", applicationViewModel.AddTracksCommand)},
                
                // Transport group...
                {"Play", new ToolbarItemConfiguration("PlayIcon", applicationViewModel.PlayCommand)},
                {"Pause", new ToolbarItemConfiguration("PauseIcon", applicationViewModel.PauseCommand)},
                {"Stop", new ToolbarItemConfiguration("StopIcon", applicationViewModel.StopCommand)},
                {"Replay", new ToolbarItemConfiguration("ReplayIcon", applicationViewModel.ReplayCommand)},
                {"Mark", new ToolbarItemConfiguration("MarkIcon", applicationViewModel.MarkCommand)},
                
                // Track edit group...
                {"MarkPlayStart", new ToolbarItemConfiguration("MarkPlayStartIcon", applicationViewModel.MarkPlayStartCommand)},
                {"MarkSelectionStart", new ToolbarItemConfiguration("MarkSelectionStartIcon", applicationViewModel.MarkSelectionStartCommand)},
                {"MarkSelectionEnd", new ToolbarItemConfiguration("MarkSelectionEndIcon", applicationViewModel.MarkSelectionEndCommand)},
                {"MarkSelection", new ToolbarItemConfiguration("MarkSelectionIcon", applicationViewModel.MarkSelectionCommand)},

                // Selection group...
                {"SelectInPlay", new ToolbarItemConfiguration("SelectInPlayIcon", applicationViewModel.StartOrStopSelectionCommand, "AwaitingStopSelection")},

                // Jump group...
                {"PreviousPoint", new ToolbarItemConfiguration("PreviousPointIcon", applicationViewModel.PreviousPointCommand)},
                {"NextPoint", new ToolbarItemConfiguration("NextPointIcon", applicationViewModel.NextPointCommand)},

                // Skip group...
                {"SelectToPreviousPoint", new ToolbarItemConfiguration("SelectToPreviousPointIcon", applicationViewModel.SelectToPreviousPointCommand)},
                {"SelectToNextPoint", new ToolbarItemConfiguration("SelectToNextPointIcon", applicationViewModel.SelectToNextPointCommand)},

                // Zoom group...
                {"ZoomIn", new ToolbarItemConfiguration("ZoomInIcon", applicationViewModel.ViewZoomInCommand)},
                {"ZoomOut", new ToolbarItemConfiguration("ZoomOutIcon", applicationViewModel.ViewZoomOutCommand)},
                
                // Extra...
                {"Shortcuts", new ToolbarItemConfiguration("ShortcutsIcon", applicationViewModel.ShowShortcutsCommand)},
            };
        }

        /// <summary>
        /// Returns null for any identifier that has no entry, so a caller can skip items that have
        /// no configuration instead of failing.
        /// </summary>
        public ToolbarItemConfiguration GetConfigurationOrNull(ToolbarItem toolbarItem)
        {
            return _toolbarItemConfigurations.TryGetValue(toolbarItem.Identifier, out ToolbarItemConfiguration toolbarItemConfiguration)
                ? toolbarItemConfiguration
                : null;
        }
        
        private readonly Dictionary<string, ToolbarItemConfiguration> _toolbarItemConfigurations;
    }
    
    /// <summary>
    /// Immutable settings for a single toolbar item: an icon name, the command it invokes and an
    /// optional state name.
    /// </summary>
    public class ToolbarItemConfiguration
    {
        public string IconName { get; }
        
        public ApplicationCommand Command { get; }

        /// <summary>
        /// Null unless supplied. In this registry only SelectInPlay sets it, to
        /// "AwaitingStopSelection".
        /// </summary>
        public string ActiveState { get; }

        public ToolbarItemConfiguration(string iconName, ApplicationCommand command, string activeState = null)
        {
            IconName = iconName;
            Command = command;
            ActiveState = activeState;
        }
    }
}
