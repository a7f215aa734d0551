/*
 * Holds the file extension that identifies an audio file type.
 */
namespace Playable.Domain
{
    public class AudioFormat
    {
        public string FileTypeExtension { get; set; }
    }
}
