/* Stands in for the macOS native entry points the project P/Invokes: the Objective-C runtime
   (libobjc: object_getClass, class_getName), Foundation's NSLog and CoreAudio's
   AudioObjectGetPropertyData (one default output device). ObjCRuntime.NativeStubLibrary points
   those library names at this file's build. */
#include <stdint.h>
#include <stdio.h>

/* The stand-in's NSObject.Handle is a block whose first word points to the class name. */
void *object_getClass(void *obj)
{
    return obj ? *(void **)obj : NULL;
}

const char *class_getName(void *cls)
{
    return cls ? (const char *)cls : "nil";
}

/* The format comes from NSString.CreateNative ("%s" as a UTF-8 C string). */
void NSLog(const char *format, const char *s)
{
    fprintf(stderr, format ? format : "%s", s ? s : "");
    fputc('\n', stderr);
    fflush(stderr);
}

typedef struct
{
    uint32_t selector;
    uint32_t scope;
    uint32_t element;
} AudioObjectPropertyAddress;

enum
{
    kAudioObjectSystemObject = 1,
    kAudioHardwarePropertyDefaultOutputDevice = 0x644F7574, /* 'dOut' */
    kAudioHardwareUnknownPropertyError = 0x77686F3F,        /* 'who?' */
    kAudioHardwareBadPropertySizeError = 0x2173697A,        /* '!siz' */
    StandInOutputDeviceId = 73
};

int32_t AudioObjectGetPropertyData(uint32_t objectId, const AudioObjectPropertyAddress *address,
    uint32_t qualifierDataSize, const void *qualifierData, uint32_t *dataSize, void *data)
{
    (void)qualifierDataSize;
    (void)qualifierData;
    if (objectId != kAudioObjectSystemObject || address == NULL
        || address->selector != kAudioHardwarePropertyDefaultOutputDevice)
    {
        return kAudioHardwareUnknownPropertyError;
    }
    if (dataSize == NULL || data == NULL || *dataSize < sizeof(uint32_t))
    {
        return kAudioHardwareBadPropertySizeError;
    }
    *(uint32_t *)data = StandInOutputDeviceId;
    *dataSize = sizeof(uint32_t);
    return 0;
}
