/*
 * Moves one pooled gem from its spawn point to MoveTarget in local space and reports its RubyValue
 * through OnRubyReach on arrival. It then shrinks the gem away and deactivates it.
 * DistortedMovement steers the gem frame by frame in a coroutine, with a sideways push that fades
 * out. TwoStepMovement instead chains iTween tweens: a spread to a random nearby point, then a
 * move to the target, linked by callbacks that iTween invokes by method name. Both paths end in
 * FadeOut and OnComplete, and CleanUp resets scale and the callback for reuse.
 */
using UnityEngine;
using System.Collections;
using GarnoNo.RubyFlow;
using UnityEngine.Events;

namespace GarnoNo.RubyFlow
{

    [System.Serializable]
    public class DistortedMovementSettings
    {
        /// <summary>
        /// Normalised before use, so only its direction matters; DistortionMagnitude sets how
        /// strongly it bends the path relative to the unit pull toward the target.
        /// </summary>
        public Vector2 DistortionDirection;
        public float DistortionMagnitude = 1;
        public float DistortionFadeTime = 1;
        /// <summary>
        /// Units per second at full speed, before the slow-down that starts within 100 units of the
        /// target.
        /// </summary>
        public float Speed = 1000;
        public float Delay;
    }

    [System.Serializable]
    public class TwoStepMovementSettings
    {
        public float SpreadTime = 1;
        public float SpreadMinSpeed = 25;
        public float SpreadMaxSpeed = 100;
        /// <summary>
        /// Normalised before use; the spread distance comes from a random value between
        /// SpreadMinSpeed and SpreadMaxSpeed, not from this vector's length.
        /// </summary>
        public Vector2 SpreadDirection;
        public float Delay;
        public iTween.EaseType SpreadEaseType;
        public float MoveTime = 1;
        public iTween.EaseType MoveEaseType;
    }

    public class Ruby : PoolableObject
    {
        public Vector2 MoveTarget;
        public ulong RubyValue;

        [Header("Distorted Movement")]
        public DistortedMovementSettings DistortedMovementSettings;

        [Header("Two Step Movement")]
        public TwoStepMovementSettings TwoStepMovementSettings;

        /// <summary>
        /// Receives RubyValue once when the gem arrives. It is assigned for each spawn and cleared
        /// in CleanUp.
        /// </summary>
        public UnityAction<ulong> OnRubyReach;

        public void DistortedMovement()
        {
            StartCoroutine(DistortedFlowRoutine());
        }

        public void TwoStepMovement()
        {
            TwoStepFlowRoutine();
        }

        IEnumerator DistortedFlowRoutine()
        {
            // Hidden during the start delay, so staggered gems do not sit visible at the spawn
            // point.
            transform.localScale = Vector3.zero;
            yield return new WaitForSeconds(DistortedMovementSettings.Delay);
            transform.localScale = Vector3.one;

            var hashtable = iTween.Hash(
               "name", "SpreadScale",
                "scale", Vector3.zero,
                "time", 0.1f,
                "easetype", iTween.EaseType.easeInSine
           );
            // ScaleFrom zero pops the gem in over 0.1 s.
            iTween.ScaleFrom(gameObject, hashtable);

            Vector2 directionToTarget;
            // Runs alongside the move loop and lowers DistortionMagnitude in the shared settings
            // object. The loop reads that value every frame, so the path curves early and then
            // straightens onto the target.
            StartCoroutine(DistortionDiminishRoutine());

            directionToTarget = MoveTarget - transform.localPosition.xy();
            // Stops within 3 units (9 is 3 squared), since per-frame steps would not land exactly
            // on the target.
            while (directionToTarget.sqrMagnitude > 9f)
            {
                Vector2 distortionDirection = DistortedMovementSettings.DistortionDirection.normalized * DistortedMovementSettings.DistortionMagnitude;
                // Slows the gem within 100 units of the target: 50 units away it moves at half
                // Speed, and 200 or more away at full Speed.
                float speedmod = Mathf.Clamp01(directionToTarget.magnitude / 100);
                // With magnitude 0.5 the push can add up to half the unit pull toward the target;
                // once the magnitude reaches zero, only the pull remains.
                Vector2 finalDirection = (directionToTarget.normalized + distortionDirection) * DistortedMovementSettings.Speed * TimeManager.DeltaTime * speedmod;
                transform.localPosition += finalDirection.xy0();
                yield return null;
                directionToTarget = MoveTarget - transform.localPosition.xy();
            }

            if (OnRubyReach != null)
            {
                OnRubyReach(RubyValue);
            }

            FadeOut();
        }

        IEnumerator DistortionDiminishRoutine()
        {
            float timer = 0;
            float starting = DistortedMovementSettings.DistortionMagnitude;
            // A fade time of 0.1 or less skips the loop and leaves the magnitude unchanged for the
            // whole flight.
            while (timer < DistortedMovementSettings.DistortionFadeTime && DistortedMovementSettings.DistortionFadeTime > 0.1f)
            {
                var val = timer / DistortedMovementSettings.DistortionFadeTime;
                // Example: with a starting magnitude of 0.5 and a 0.5 s fade, the magnitude is
                // 0.25 at 0.25 s.
                DistortedMovementSettings.DistortionMagnitude = Mathf.Lerp(starting, 0, val);
                timer += TimeManager.DeltaTime;
                yield return null;
            }

            // The loop can end just short of zero, so the magnitude is set to zero exactly.
            if (DistortedMovementSettings.DistortionFadeTime > 0.1f)
                DistortedMovementSettings.DistortionMagnitude = 0;
        }


        /// <summary>
        /// Only schedules tweens and returns at once; the start delay is carried by iTween's delay
        /// key rather than a coroutine wait.
        /// </summary>
        void TwoStepFlowRoutine()
        {
            TwoStepMovementSettings settings = TwoStepMovementSettings;

            // A random distance from the range, for example 60 with the defaults of 25 to 100, so
            // gems spread to different radii.
            float r = Random.Range(settings.SpreadMinSpeed, settings.SpreadMaxSpeed);
            Vector2 spreadDirection = settings.SpreadDirection.normalized * r;
            // Offset from the current local position, because MoveTo with islocal treats x and y
            // as local coordinates.
            spreadDirection += transform.localPosition.xy();

            // The oncomplete key chains to OnSpreadComplete by name, so that method must keep its
            // name.
            var hashtable = iTween.Hash(
                "name", "Spread",
                "x", spreadDirection.x,
                "y", spreadDirection.y,
                "islocal", true,
                "time", settings.SpreadTime,
                "delay", settings.Delay,
                "easetype", settings.SpreadEaseType,
                "oncomplete", "OnSpreadComplete",
                "onstart", "OnSpreadStart"
                    );

            iTween.MoveTo(gameObject, hashtable);

            hashtable = iTween.Hash(
                "name", "SpreadScale",
                "scale", Vector3.zero,
                "time", settings.SpreadTime,
                "delay", settings.Delay,
                "easetype", settings.SpreadEaseType
            );

            // Grows the gem from zero over the same spread time and delay, so it appears as it
            // moves out.
            iTween.ScaleFrom(gameObject, hashtable);
        }

        public void OnSpreadStart()
        {
        }

        /// <summary>
        /// Second step, run by iTween when the spread ends: moves to MoveTarget in local space,
        /// then calls OnMoveComplete by name.
        /// </summary>
        public void OnSpreadComplete()
        {
            TwoStepMovementSettings settings = TwoStepMovementSettings;

            var hashtable = iTween.Hash(
                "name", "TwoStepMove",
                "x", MoveTarget.x,
                "y", MoveTarget.y,
                "islocal", true,
                "time", settings.MoveTime,
                "easetype", settings.MoveEaseType,
                "oncomplete", "OnMoveComplete"
            );

            iTween.MoveTo(gameObject, hashtable);
        }

        public void OnMoveComplete()
        {
            if (OnRubyReach != null)
            {
                OnRubyReach(RubyValue);
            }

            FadeOut();
        }

        /// <summary>
        /// Shrinks the gem to zero over 0.2 s, after which iTween calls OnComplete to deactivate
        /// it.
        /// </summary>
        void FadeOut()
        {
            var hashtable = iTween.Hash(
               "name", "FadeOut",
                "time", 0.2f,
                "scale", Vector3.zero,
                "easetype", iTween.EaseType.easeInBack,
                "oncomplete", "OnComplete"
            );

            iTween.ScaleTo(gameObject, hashtable);
        }

        public void OnComplete()
        {
            Deactivate();
        }

        public override void Init()
        {
        }

        public override void CleanUp()
        {
            StopParticle();
            // FadeOut leaves the scale at zero, so it is put back here for the next use.
            transform.localScale = Vector3.one;
            // Drops the handler's callback so a reused gem cannot report to an old listener.
            OnRubyReach = null;
        }

        void StartParticle()
        {
            particleSystem.Clear();
            particleSystem.Play();
        }

        void StopParticle()
        {
            if (particleSystem != null)
            {
                particleSystem.Stop();
            }
        }

        /// <summary>
        /// Puts the particle renderer on the given sorting layer and order, so the effect draws
        /// with the canvas the gem is parented to.
        /// </summary>
        public void SetLayerSettings(int layerID, int orderlayer)
        {
            var particleRenderer = particleSystem.GetComponent<ParticleSystemRenderer>();
            particleRenderer.sortingLayerID = layerID;
            particleRenderer.sortingOrder = orderlayer;
        }
    }

}
