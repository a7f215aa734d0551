/*
 * Provides the command that deletes the selected project item by broadcasting a ProjectItemDelete
 * message.
 */
using Playable.Application.Track;
using Playable.Messaging;

namespace Playable.Application.Commands
{
    public class ProjectCommandProvider : IProjectCommandProvider
    {
        private readonly IMessageService _messageService;
        private readonly IApplicationViewModel _applicationViewModel;

        public ICommand DeleteSelectedProjectItem => new DelegateCommand(DeleteProjectItemExecuted);

        public ProjectCommandProvider(IMessageService messageService, IApplicationViewModel applicationViewModel)
        {
            _messageService = messageService;
            _applicationViewModel = applicationViewModel;
        }

        private void DeleteProjectItemExecuted()
        {
            // Read when the command executes, not when it is created, so the message carries
            // whichever track is selected at that moment.
            ITrackViewModel trackViewModel = _applicationViewModel.SelectedTrackViewModel;
            _messageService.Send("ProjectItemDelete", trackViewModel);
        }
    }
}
