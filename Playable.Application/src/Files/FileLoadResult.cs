/*
 * Result reported through LoadAttemptComplete: either success with an empty message, or failure
 * carrying the text shown to the user, such as the not-found message.
 */
namespace Playable.Application.Files
{
    public class FileLoadResult
    {
        public FileLoadResult(bool success, string message)
        {
            Success = success;
            Message = message;
        }

        public bool Success { get; }
        public string Message { get; }

        public static FileLoadResult Succeeded() => new FileLoadResult(true, "");

        public static FileLoadResult Failed(string message) => new FileLoadResult(false, message);
    }
}
