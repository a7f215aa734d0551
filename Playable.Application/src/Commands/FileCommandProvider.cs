/*
 * Supplies the file commands: New, Save and Save As are broadcast as project messages, while Open
 * and Open Audio call the file service directly.
 */
using Playable.Application.Files;
using Playable.Application.Users;
using Playable.Messaging;

namespace Playable.Application.Commands
{
    public class FileCommandProvider : IFileCommandProvider
    {
        private readonly IFileService _fileService;
        private readonly IMessageService _messageService;

        /// <summary>
        /// Each property read builds a fresh, always-executable DelegateCommand, so two reads
        /// return distinct instances and CanExecuteChanged subscriptions do not carry over between
        /// them.
        /// </summary>
        public ICommand New => new DelegateCommand(NewExecuted);
        public ICommand Open => new DelegateCommand(OpenExecuted);
        public ICommand OpenAudio => new DelegateCommand(OpenAudioExecuted);
        public ICommand Save => new DelegateCommand(SaveExecuted);
        public ICommand SaveAs => new DelegateCommand(SaveAsExecuted);

        public FileCommandProvider(IFileService fileService, IMessageService messageService,
            IUserDialogService userDialogService)
        {
            _fileService = fileService;
            _messageService = messageService;
        }

        private void NewExecuted()
        {
            // Sent without a payload; subscribers to ProjectNew do the actual work.
            _messageService.Send("ProjectNew");
        }

        private void OpenExecuted()
        {
            _fileService.OpenProjectFile();
        }

        private void OpenAudioExecuted()
        {
            _fileService.OpenAudioFiles();
        }

        private void SaveExecuted()
        {
            _messageService.Send("ProjectSave");
        }

        private void SaveAsExecuted()
        {
            _messageService.Send("ProjectSaveAs");
        }
    }
}
