/*
 * Declares a message that carries file paths and a position where tracks should be inserted into
 * the project.
 */
using Playable.Messaging;

namespace Playable.Application.Messages;

public class InsertFilesInProjectMessage : Message<InsertFilesInProjectMessage, InsertFilesInProjectMessageArgs>
{
    public InsertFilesInProjectMessage(IMessageService messageService)
        : base(messageService)
    {
    }
}

public class InsertFilesInProjectMessageArgs : MessageArgs
{
    public string[] FilePaths { get; }
    /// <summary>
    /// The project track position at which the first newly added track is placed.
    /// </summary>
    public int Index { get; }

    public InsertFilesInProjectMessageArgs(string[] filePaths, int index)
    {
        FilePaths = filePaths;
        Index = index;
    }
}
