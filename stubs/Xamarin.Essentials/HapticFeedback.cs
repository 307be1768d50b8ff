// Stands in for the phone's haptic feedback (Xamarin.Essentials HapticFeedback): prints the buzz
// the phone would give.
using System;

namespace Xamarin.Essentials
{
    public static class HapticFeedback
    {
        public static void Perform(HapticFeedbackType type)
        {
            Console.WriteLine($"[phone] haptic feedback: {type}");
        }
    }

    public enum HapticFeedbackType
    {
        Click,
        LongPress
    }
}
