/*
 * Spawns a burst of pooled Ruby gems on this canvas that fly from a start point to a target and
 * together report a total value through OnRubyReach. Each spawn method comes in Transform and
 * Vector2 forms. Transform points are converted to canvas-local offsets through referenceCamera,
 * and the rubyPerPoint forms work out the gem count before calling the amount form. The amount
 * form splits the total evenly across gems, gives the remainder one unit each to the first gems,
 * and staggers their start times. It also copies the tuning fields into each gem's settings.
 */
using System;
using UnityEngine;
using GarnoNo;
using UnityEngine.UI;
using GarnoNo.RubyFlow;
using UnityEngine.Events;

namespace GarnoNo
{
    public class RubyFlowHandler : MonoBehaviour
    {
        Camera referenceCamera;
        Canvas canvas;
        /// <summary>
        /// Looks up the Canvas once and caches it; its sorting layer and order are handed to every
        /// gem's particles.
        /// </summary>
        Canvas Canvas { get { return canvas ?? (canvas = GetComponent<Canvas>()); } }

        [Header("Testing")]
        public Transform TestFlowStart;
        public Transform Target;

        /// <summary>
        /// Given to each gem spawned after it is set. Each gem invokes it with its own share, so
        /// over one flow the calls add up to the total value.
        /// </summary>
        public UnityAction<ulong> OnRubyReach;

        [Header("Distorted Movement Settings")]
        public float Time = 0.5f;
        public float DistortionFadeTime = 0.5f;
        public float Speed = 1000;
        public float DistortionMagnitude = 0.5f;

        [Header("Two Step Movement Settings")]
        public float TwoStepTime = 0.5f;
        public float SpreadTime = 0.5f;
        public float SpreadMinSpeed = 25;
        public float SpreadMaxSpeed = 100;
        public float MoveTime = 1;

        public iTween.EaseType SpreadEaseType = iTween.EaseType.easeInOutQuart;
        public iTween.EaseType MoveEaseType = iTween.EaseType.easeInOutCubic;

        public ulong SendAmount = 1000;
        public uint RubyAmount = 10;

        // Update is called once per frame
        void Update()
        {
        }


        /// <summary>
        /// Adds to the callback handed to later gems rather than replacing it, and returns this for
        /// chaining.
        /// </summary>
        public RubyFlowHandler AddOnRubyReach(UnityAction<ulong> action)
        {
            OnRubyReach += action;
            return this;
        }

        #region Distorted

        public void SpawnRubyFlowDistorted(ulong totalValue, ulong rubyPerPoint, uint maxRuby, Transform pos, Transform target)
        {
            SpawnRubyFlowDistorted(totalValue, rubyPerPoint, maxRuby, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        public void SpawnRubyFlowDistorted(ulong totalValue, ulong rubyPerPoint, uint maxRuby, Vector2 pos, Vector2 target)
        {
            // Caps the derived count at maxRuby: 2500 at 100 per gem gives 25, lowered to maxRuby
            // if that is smaller. maxRuby must be at least 1, since the amount form divides by the
            // count.
            uint amount = VariableRubyAmount(totalValue, rubyPerPoint);
            amount = amount <= maxRuby ? amount : maxRuby;
            SpawnRubyFlowDistorted(totalValue, amount, pos, target);
        }

        public void SpawnRubyFlowDistorted(ulong totalValue, uint amount, Transform pos, Transform target)
        {
            SpawnRubyFlowDistorted(totalValue, amount, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        /// <summary>
        /// amount must be nonzero, because the integer division below throws on zero.
        /// </summary>
        public void SpawnRubyFlowDistorted(ulong totalValue, uint amount, Vector2 pos, Vector2 target)
        {

            float delay = 0;
            float flowTime = Time;
            // Example: 1003 over 10 gems gives 100 each with 3 left over, so gems 0 to 2 carry 101
            // and the rest 100, summing to 1003.
            ulong perValue = totalValue / amount;
            uint leftover = (uint)(totalValue % amount);
            // With Time at 0.5 and 10 gems, starts are 0.05 s apart and the last gem starts at
            // 0.45 s.
            float spawnDelay = flowTime / amount;

            for (int i = 0; i < amount; i++)
            {
                Ruby ruby = ObjectPooler.Instance.GetPooledObject<Ruby>();

                // With no free pooled gem, that gem is skipped, its share is reported at once and the
                // delay does not advance.
                if (ruby != null)
                {
                    ruby.SetLayerSettings(Canvas.sortingLayerID, Canvas.sortingOrder);
                    // Passing false keeps the local values set next, so pos and target act as
                    // offsets in this object's space.
                    ruby.transform.SetParent(transform, false);
                    ruby.transform.localPosition = pos;
                    ruby.transform.localScale = Vector3.one;
                    ruby.transform.localRotation = Quaternion.identity;

                    ruby.MoveTarget = target;
                    ruby.RubyValue = perValue;
                    ruby.RubyValue += (ulong)(i < leftover ? 1 : 0);
                    // Copies the delegate as it is now; listeners added later do not reach this
                    // gem.
                    ruby.OnRubyReach = OnRubyReach;

                    // A fresh settings object per gem, because the gem's fade routine changes
                    // DistortionMagnitude in place. Each gem also gets its own random push
                    // direction.
                    ruby.DistortedMovementSettings = new DistortedMovementSettings()
                    {
                        DistortionFadeTime = DistortionFadeTime,
                        Delay = delay,
                        Speed = Speed,
                        DistortionMagnitude = DistortionMagnitude,
                        DistortionDirection = UnityEngine.Random.insideUnitCircle
                    };
                    ruby.DistortedMovement();

                    // The delay grows only for gems that were actually spawned.
                    delay += spawnDelay;
                }
                else if (OnRubyReach != null)
                {
                    OnRubyReach(perValue + (ulong)(i < leftover ? 1 : 0));
                }
            }
        }
        #endregion

        #region TwoStep
        public void SpawnRubyFlowTwoStep(ulong totalValue, ulong rubyPerPoint, uint maxRuby, Transform pos, Transform target)
        {
            SpawnRubyFlowTwoStep(totalValue, rubyPerPoint, maxRuby, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        public void SpawnRubyFlowTwoStep(ulong totalValue, ulong rubyPerPoint, uint maxRuby, Vector2 pos, Vector2 target)
        {
            uint amount = VariableRubyAmount(totalValue, rubyPerPoint);
            amount = amount <= maxRuby ? amount : maxRuby;
            SpawnRubyFlowTwoStep(totalValue, amount, pos, target);
        }

        public void SpawnRubyFlowTwoStep(ulong totalValue, uint amount, Transform pos, Transform target)
        {
           SpawnRubyFlowTwoStep(totalValue, amount, TransformToScreenPosition(pos), TransformToScreenPosition(target));
        }

        /// <summary>
        /// Same split and stagger as the distorted form, timed by TwoStepTime; amount must be
        /// nonzero here too.
        /// </summary>
        public void SpawnRubyFlowTwoStep(ulong totalValue, uint amount, Vector2 pos, Vector2 target)
        {
            float delay = 0;
            float flowTime = TwoStepTime;
            ulong perValue = totalValue / amount;
            uint leftover = (uint)(totalValue % amount);
            float spawnDelay = flowTime / amount;

            for (int i = 0; i < amount; i++)
            {
                Ruby ruby = ObjectPooler.Instance.GetPooledObject<Ruby>();

                if (ruby != null)
                {
                    ruby.SetLayerSettings(Canvas.sortingLayerID, Canvas.sortingOrder);
                    ruby.transform.SetParent(transform, false);
                    ruby.transform.localPosition = pos;
                    ruby.transform.localScale = Vector3.one;
                    ruby.transform.localRotation = Quaternion.identity;

                    ruby.MoveTarget = target;
                    ruby.RubyValue = perValue;
                    ruby.RubyValue += (ulong)(i < leftover ? 1 : 0);
                    ruby.OnRubyReach = OnRubyReach;

                    // Each gem gets a random spread direction, so the burst fans out before
                    // converging on the target.
                    ruby.TwoStepMovementSettings = new TwoStepMovementSettings()
                    {
                        Delay = delay,
                        SpreadTime = SpreadTime,
                        SpreadMinSpeed = SpreadMinSpeed,
                        SpreadMaxSpeed = SpreadMaxSpeed,
                        MoveTime = MoveTime,
                        SpreadDirection = UnityEngine.Random.insideUnitCircle,
                        SpreadEaseType = SpreadEaseType,
                        MoveEaseType = MoveEaseType
                    };
                    ruby.TwoStepMovement();

                    delay += spawnDelay;
                }
                else if (OnRubyReach != null)
                {
                    OnRubyReach(perValue + (ulong)(i < leftover ? 1 : 0));
                }
            }
        }
        #endregion

        uint VariableRubyAmount(ulong totalValue, ulong rubyPerPoint)
        {
            // Integer division runs first, then the result is raised to at least 1: 50 at 100 per
            // gem gives 0, raised to 1.1 and cast down to 1. A zero rubyPerPoint throws in the
            // division.
            return (uint)Mathf.Max((float)(totalValue / rubyPerPoint), 1.1f);
        }

        /// <summary>
        /// Scales a rate by the canvas size: 1080x1920 with rate (0.25, -0.5) gives (270, -960).
        /// </summary>
        public Vector2 RateToPosition(Vector2 rate)
        {
            Vector2 vec = GetComponent<RectTransform>().rect.size;
            vec.x = vec.x * rate.x;
            vec.y = vec.y * rate.y;
            return vec;
        }

        public Vector2 TransformToScreenPosition(Transform tr)
        {
            // Requires SetReferenceCamera first. Screen pixels are divided by the screen size to
            // get a 0 to 1 rate, then shifted by a half so the screen centre maps to (0, 0).
            Vector2 vecRate = referenceCamera.WorldToScreenPoint(tr.position).xy();
            vecRate.x = vecRate.x / Screen.width;
            vecRate.y = vecRate.y / Screen.height;

            // Example: pixel (1440, 270) on a 1920x1080 screen gives a rate of (0.75, 0.25), then
            // (0.25, -0.25), which RateToPosition scales by the canvas size.
            vecRate -= Vector2.one / 2;
            return RateToPosition(vecRate);
        }

        public RubyFlowHandler SetReferenceCamera(Camera cam)
        {
            referenceCamera = cam;
            return this;
        }
        
    }
}
