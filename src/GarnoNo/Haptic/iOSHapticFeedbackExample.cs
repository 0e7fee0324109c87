/*
 * Draws seven stacked IMGUI buttons, 60 units apart; each casts its loop index to a feedback type,
 * labels itself with it and triggers that haptic when pressed.
 */
using UnityEngine;

namespace GarnoNo.Haptic
{
    public class iOSHapticFeedbackExample : MonoBehaviour
    {
        void OnGUI()
        {
            const float buttonY      = 60f;

            for (int i = 0; i < 7; i++)
                if (GUI.Button(new Rect(0f, i * buttonY, 300f, 50f), "Trigger " + (iOSHapticFeedback.iOSFeedbackType)i))
                    iOSHapticFeedback.Instance.Trigger((iOSHapticFeedback.iOSFeedbackType)i);
        }
    }
}
