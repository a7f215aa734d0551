/*
 * Declares an argument-less message type whose channel name is its own class name.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public class FileExportMessage : Message<FileExportMessage>
{
    public FileExportMessage(IMessageService messageService)
        : base(messageService)
    {
    }
}
