/*
 * Static math helpers for converting between angles and directions in degrees, making weighted
 * random choices, and clamping, interpolating and randomising ulong values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnoNo
{
    public static class Helper
    {
        /// <summary>
        /// Expects a unit-length vector and returns degrees counter-clockwise from +x in the range
        /// -90..270: x&gt;0 uses Asin(y), x&lt;=0 with y&gt;0 uses Acos(x), and anything else uses
        /// Asin(-y)+180°. Example: (0,-1) gives 90+180 = 270; (-1,0) falls to the last case and
        /// gives 180.
        /// </summary>
        public static float DirectionToDegree(Vector2 dir)
        {
            float deg = 0.0f;

            if (dir.x > 0)
            {
                deg = Mathf.Asin(dir.y);
            }
            else if (dir.y > 0)
            {
                deg = Mathf.Acos(dir.x);
            }
            else
            {
                var y = -dir.y;
                y = Mathf.Clamp(y, -1, 1);
                deg = Mathf.Asin(y) + Mathf.PI;
            }

            deg *= Mathf.Rad2Deg;

            return deg;
        }

        public static Vector2 DegreeToDirection(float deg)
        {
            // 0 degrees gives (1,0) and 90 gives (0,1).
            return new Vector2(Mathf.Cos(deg * Mathf.Deg2Rad), Mathf.Sin(deg * Mathf.Deg2Rad));
        }


        /// <summary>
        /// Angle of the line from vec1 to vec2 against +x, from 0 to 180, negated when vec2 lies
        /// below vec1; going from (0,0) to (0,-1) gives -90.
        /// </summary>
        public static float AngleBetweenVector2(Vector2 vec1, Vector2 vec2)
        {
            Vector2 diference = vec2 - vec1;
            float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
            return Vector2.Angle(Vector2.right, diference) * sign;
        }

        /// <summary>
        /// Same as the 2D form, except that z differences also enter the unsigned angle.
        /// </summary>
        public static float AngleBetweenVector3(Vector3 vec1, Vector3 vec2)
        {
            Vector3 diference = vec2 - vec1;
            float sign = (vec2.y < vec1.y) ? -1.0f : 1.0f;
            return Vector3.Angle(Vector3.right, diference) * sign;
        }

        /// <summary>
        /// Weighted pick that returns -1 for null or empty input. Weights 1,3 draw r from 1..4,
        /// since the int Range max is exclusive. r 1 gives index 0 and 2–4 gives index 1, so the
        /// chances are 1/4 and 3/4. A zero weight is never picked; all-zero weights give -1.
        /// </summary>
        public static int GetPriorityRandomIndex(params int[] args)
        {
            var index = -1;

            if (args != null && args.Length > 0)
            {
                var sum = Sum(args);
                var ratio = 0;
                var r = UnityEngine.Random.Range(1, sum + 1);

                for (var i = 0; i < args.Length; i++)
                {
                    ratio += args[i];

                    if (r <= ratio)
                    {
                        index = i;
                        break;
                    }
                }
            }

            return index;
        }

        public static T GetPriorityRandom<T>(IEnumerable<T> list, Func<T, int> predicate)
        {
            // Returns default(T) when no index is chosen, for example when the list is empty or
            // all weights are zero.
            T result = default(T);

            // The sequence is walked several times (Count, foreach, Count, ElementAt), so it has
            // to yield the same items on each pass.
            int[] priorities = new int[list.Count()];
            int index = 0;
            foreach (var val in list)
            {
                priorities[index] = predicate(val);
                index++;
            }

            var randomIndex = GetPriorityRandomIndex(priorities);
            if(randomIndex >= 0 && randomIndex < list.Count())
                result = list.ElementAt(randomIndex);

            return result;
        }

        public static int Sum(params int[] args)
        {
            int sum = 0;

            if (args != null && args.Length > 0)
            {
                foreach (var val in args)
                {
                    sum += val;
                }
            }

            return sum;
        }

        /// <summary>
        /// t is clamped to 0..1 and the span is scaled as a float; going from 100 to 200 at t 0.25
        /// gives 125.
        /// </summary>
        public static ulong Lerp(ulong start, ulong end, float t)
        {
            t = Mathf.Clamp01(t);
            return start + (ulong)((float)(end - start)*t);
        }

        public static double Lerp(double start, double end, float t)
        {
            t = Mathf.Clamp01(t);
            return start + (end - start) * t;
        } 

        public static float InverseLerp(ulong start, ulong end, ulong val)
        {
            // Equal ends return 1 instead of dividing by zero. Otherwise val is clamped first, so
            // 100..200 gives 0.5 for 150 and 1 for 250.
            if (start == end)
                return 1.0f;

            val = Clamp(start, end, val);
            return (float) ((double)(val - start)/(end - start));
        }

        public static ulong Clamp(ulong min, ulong max, ulong val)
        {
            return val < min ? min : (val > max ? max : val);
        }

        public static ulong Random(ulong min, ulong max)
        {
            // Both ends can come out, because Range on floats includes its maximum.
            float r = UnityEngine.Random.Range(0.0f, 1.0f);
            return Lerp(min, max, r);
        }

        public static Vector3 RandomInsideXZCircle()
        {
            // Picks a distance of 0..1 and a yaw of 0..360 degrees, then rotates (r,0,0) about Y,
            // giving a point on the XZ plane with y at 0.
            float r = UnityEngine.Random.value;
            float angle = UnityEngine.Random.value*360.0f;
            Matrix4x4 rot = Matrix4x4.Rotate(Quaternion.Euler(0.0f, angle, 0.0f));
            return rot*new Vector3(r, 0.0f, 0.0f);
        }
    }
}
