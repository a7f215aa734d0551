// Stands in for AudioToolbox's AudioFormatType (the FourCCs of the formats the export settings name).
namespace AudioToolbox
{
    public enum AudioFormatType : uint { LinearPCM = 0x6c70636d, MPEG4AAC = 0x61616320 }
}
