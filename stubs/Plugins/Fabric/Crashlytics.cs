// Stand-in for Fabric's Crashlytics: reports go to the log; Crash throws, as the crash it asks for would end the call.
using System;
using UnityEngine;

namespace Fabric.Crashlytics
{
    public static class Crashlytics
    {
        public static void Crash()
        {
            Debug.LogError("Crashlytics: a crash was requested");
            throw new InvalidOperationException("Crashlytics.Crash() was called");
        }

        public static void ThrowNonFatal()
        {
            Debug.LogError("Crashlytics: non-fatal error reported");
        }
    }
}
