/*
 * Copies an NSArray into a new managed array of the same length, converting each element in order
 * with the given function.
 */
using System;
using Foundation;
using ObjCRuntime;

namespace Playable.Mac.Native
{
    public static class NSArrayExtensions
    {
        public static TManaged[] FromNativeToManaged<TNative, TManaged>(this NSArray nativeArray, Func<TNative, TManaged> convert)
            where TNative : class, INativeObject
        {
            var managedArray = new TManaged[nativeArray.Count];

            for (var i = 0; i < (int) nativeArray.Count; i++)
            {
                // The index is widened through uint to nuint for GetItem, which returns the
                // element typed as TNative.
                managedArray[i] = convert(nativeArray.GetItem<TNative>((nuint) (uint) i));
            }

            return managedArray;
        }
    }
}
