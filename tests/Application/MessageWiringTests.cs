/*
 * Messages are sent on the shared MessageService, either by string name or through typed
 * Message<,> instances, inside Program.OnMain. The tests then check the application's view models
 * and domain objects. A message is often heard under another name than the one sent, such as
 * ProjectOpenFile leading to ProjectOpened. Each test first opens its own track or project, so it
 * acts on state it created.
 */
using System;
using System.Collections.Generic;
using Playable.Application;
using Playable.Application.Messages;
using Playable.Domain;
using Playable.Messaging;
using Xunit;
using static Playable.Tests.TestInput;

namespace Playable.Tests.ApplicationTests
{
    /// <summary>
    /// Messages that are sent under one form and heard under another, through the application as the
    /// container joins it.
    /// </summary>
    public class MessageWiringTests
    {
        private readonly IApplicationViewModel _app = Program.App;

        [Fact]
        public void OpenProjectFile_LoadsItsTracksAndAnnouncesTheOpenedProject()
        {
            var wavPath = WriteWav(1);
            var projectPath = WriteProject(wavPath);
            // Records, each time ProjectOpened is heard, whether the announced project is already
            // the app's current one.
            var announcedAfterSwitch = new List<bool>();
            // This object is the subscription's key, so the same object is needed to unsubscribe.
            var receiver = new object();
            MessageService.Instance.Subscribe<Project>(receiver, "ProjectOpened",
                opened => announcedAfterSwitch.Add(ReferenceEquals(opened, _app.ProjectViewModel.Project)));

            Program.OnMain(() => MessageService.Instance.Send("ProjectOpenFile", projectPath));
            // Unsubscribing right away keeps project openings in later tests out of this list.
            MessageService.Instance.Unsubscribe<Project>(receiver, "ProjectOpened");

            Assert.Equal(projectPath, _app.ProjectViewModel.Project.FilePath);
            Assert.Equal(wavPath, Assert.Single(_app.ProjectViewModel.Project.Tracks).AbsolutePath);
            // Contains is used rather than Single, since the announcement may be heard more than
            // once.
            Assert.Contains(true, announcedAfterSwitch);
        }

        [Fact]
        public void AddFiles_AfterAnotherProjectOpens_GoOnlyToTheNewProject()
        {
            var first = OpenWav(1);
            var firstProject = _app.ProjectViewModel.Project;
            // The first project's track count is taken before the second open, to show that
            // nothing is later added to it.
            var firstCount = firstProject.Tracks.Count;

            // The track count must not change when another file is opened.
            var second = OpenWav(1);

            Assert.NotSame(firstProject, _app.ProjectViewModel.Project);
            // The first project keeps exactly the tracks it had.
            Assert.Equal(firstCount, firstProject.Tracks.Count);
            Assert.Contains(_app.ProjectViewModel.Project.Tracks, x => x.AbsolutePath == second.FilePath);
            Assert.DoesNotContain(firstProject.Tracks, x => x.AbsolutePath == second.FilePath);
        }

        [Fact]
        public void TrackMessages_SelectTheDomainTrackAndSetItsTempo()
        {
            var track = OpenWav(1);

            Program.OnMain(() =>
            {
                // Both messages are sent in one main-thread block. The tempo goes to the track
                // selected by the first message, and 75 becomes a Percentage of 75m.
                MessageService.Instance.Send("TrackSelectTrack", track.Track);
                MessageService.Instance.Send("TrackTempoChanged", 75);
            });

            Assert.Same(track, _app.SelectedTrackViewModel);
            Assert.Equal(75m, track.Tempo.Percentage);
        }

        [Fact]
        public void TransportMark_PlacesAMarkerAtThePlayPosition()
        {
            var track = OpenWav(2);

            Program.OnMain(() =>
            {
                // On a 2 s track, 0.5 lies inside the track.
                track.JumpToPosition(0.5);
                MessageService.Instance.Send("TransportMark");
            });

            Assert.Equal(0.5, Assert.Single(track.TimePoints).Position);
        }

        [Fact]
        public void ViewRelease_EndsTheHitSoALaterDragSelectsNothing()
        {
            var track = OpenWav(4);
            Program.OnMain(() =>
            {
                // A hit at 100 and then a drag to 200 make a selection, which shows that
                // hit-then-drag selects.
                Message<TransportViewHitMessage, TransportViewHitMessageArgs>.Instance.Send(new TransportViewHitMessageArgs(100));
                Message<TransportViewDraggedMessage, TransportViewDraggedMessageArgs>.Instance.Send(new TransportViewDraggedMessageArgs(200));
            });
            Assert.NotNull(track.TimeSelection);

            Program.OnMain(() =>
            {
                // The selection is cleared so that only a new one can make the final check fail.
                track.TimeSelection = null;
                // The release at 200 ends the hit, so the drag to 300 has no hit to extend and
                // selects nothing.
                MessageService.Instance.Send("TransportViewReleased", 200d);
                Message<TransportViewDraggedMessage, TransportViewDraggedMessageArgs>.Instance.Send(new TransportViewDraggedMessageArgs(300));
            });

            Assert.Null(track.TimeSelection);
        }
    }
}
