/*
 * Holds a project's track list and file path. Adding, removing or replacing tracks sends a
 * "ProjectChanged" message.
 */
using Newtonsoft.Json;
using Playable.Messaging;
using System.Collections.ObjectModel;

namespace Playable.Domain
{
    public class Project
    {
        public Project()
        {
            Tracks.CollectionChanged += (sender, args) => MessageService.Instance.Send("ProjectChanged");
        }

        /// <summary>
        /// FilePath and HasFile are skipped by Json.NET serialization, so only Tracks is saved.
        /// </summary>
        [JsonIgnore]
        public string FilePath { get; set; }

        [JsonIgnore]
        public bool HasFile => !string.IsNullOrEmpty(FilePath);

        public ObservableCollection<Track> Tracks { get; } = new ObservableCollection<Track>();
    }
}
