/*
 * Carries the target file path for an export and which time range it covers.
 */
using Playable.Domain;

namespace Playable.Domain.Export
{
    public class ExportArguments
    {
        public string ExportFilePath { get; set; }
        public TimeRangeOption TimeRangeOption { get; set; }
    }
}
