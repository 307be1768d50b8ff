// Stands in for Android.Runtime (Mono.Android): the binding's marker attribute, the JNI handle
// ownership passed to the Application constructor, and the resource id manager.
using System;

namespace Android.Runtime
{
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }

    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2
    }

    public static class ResourceIdManager
    {
        /// <summary>
        /// Copies library resource ids into the app's Resource class. The app's ids here are the
        /// final ones its designer holds and no library brings resources, so there is nothing to copy.
        /// </summary>
        public static void UpdateIdValues()
        {
        }
    }
}
