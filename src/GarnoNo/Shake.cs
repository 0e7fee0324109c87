/*
 * Jitters a transform's local position around the spot recorded in OnEnable while a countdown
 * runs, and can fade the amplitude as the countdown falls. When the countdown ends, the transform
 * snaps back. StartShake sets the countdown, and pressing U starts a three-second shake.
 */
using System;
using UnityEngine;

namespace GarnoNo
{
    public class Shake : MonoBehaviour
    {
        public bool IsUnscaled = true;

        // Transform of the camera to shake. Grabs the gameObject's transform
        // if null.
        public Transform camTransform;

        // How long the object should shake for.
        public float shakeDuration = 0f;

        // Amplitude of the shake. A larger value shakes the camera harder.
        public float shakeAmount = 0.7f;

        public float decreaseFactor = 1.0f;

        private float shakeTime;
        public bool WillShakeDampen;
        Vector3 originalPos;

        void Awake()
        {
            if (camTransform == null)
            {
                camTransform = GetComponent(typeof(Transform)) as Transform;
            }
        }

        void OnEnable()
        {
            // Captured once per enable. While not shaking, Update writes this value back every
            // frame, so any other local movement of the transform is overridden.
            originalPos = camTransform.localPosition;
        }

        void Update()
        {
            if (Input.GetKeyDown(KeyCode.U))
            {
                StartShake(3f);
            }

            if (shakeDuration > 0)
            {
                var dynamicShakeVal = shakeAmount;
                if (WillShakeDampen)
                {
                    // shakeTime holds the starting duration, so the ratio falls from 1 to 0: with
                    // 3 seconds started and 1.5 left, the amplitude is half of shakeAmount.
                    var proggressVal = shakeDuration/shakeTime;

                    dynamicShakeVal = Mathf.Lerp(0f, shakeAmount, proggressVal);
                }

                camTransform.localPosition = originalPos + UnityEngine.Random.insideUnitSphere*dynamicShakeVal;

                // decreaseFactor speeds the countdown: at 2, a 3-second shake ends after 1.5
                // seconds.
                shakeDuration -= (IsUnscaled ? Time.unscaledDeltaTime : Time.deltaTime)*decreaseFactor;
            }
            else
            {
                shakeDuration = 0f;
                camTransform.localPosition = originalPos;
            }
        }

        public void StartShake(float duration)
        {
            shakeDuration = shakeTime = duration;
        }
    }
}
