/*
 * Result that a FileLoader's processing delegate returns. Its outcome picks the next step:
 * Succeeded leads to Loaded, Failed to LoadFailed, and Canceled to no trigger. Every factory
 * except Failed gives an empty message.
 */
namespace Playable.Application.Files
{
    public class FileProcessingResult
    {
        public FileProcessingResult(ProcessingOutcome outcome, string message)
        {
            Outcome = outcome;
            Message = message;
        }

        public ProcessingOutcome Outcome { get; }
        public string Message { get; }

        public static FileProcessingResult Succeeded() => new FileProcessingResult(ProcessingOutcome.Succeeded, "");

        public static FileProcessingResult Failed(string message) => new FileProcessingResult(ProcessingOutcome.Failed, message);
        
        public static FileProcessingResult Canceled() => new FileProcessingResult(ProcessingOutcome.Canceled, "");
    }
}
