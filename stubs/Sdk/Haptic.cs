// Stands in for the iOS haptic feedback plugin (GarnoNo.Haptic.iOSHapticFeedback): each trigger is recorded.
using UnityEngine;

namespace GarnoNo.Haptic
{
    public class iOSHapticFeedback
    {
        public enum iOSFeedbackType { SelectionChange, ImpactLight, ImpactMedium, ImpactHeavy, Success, Warning, Failure }

        public static iOSHapticFeedback Instance { get; } = new iOSHapticFeedback();

        public void Trigger(iOSFeedbackType feedbackType)
        {
            Engine.Record("Haptic: Trigger " + feedbackType);
        }
    }
}
