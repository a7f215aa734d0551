// Stands in for AudioUnit's AUAudioUnit and its input/output category: the output unit keeps the
// device id it is given (there is no device to switch to).
using Foundation;

namespace AudioUnit
{
    public partial class AUAudioUnit : NSObject
    {
        internal uint DeviceId;
    }

    public static class AUAudioUnit_AUAudioInputOutputUnit
    {
        public static uint GetDeviceId(this AUAudioUnit This) => This.DeviceId;
        public static bool SetDeviceId(this AUAudioUnit This, uint deviceID, out NSError outError) { This.DeviceId = deviceID; outError = null; return true; }
    }
}
