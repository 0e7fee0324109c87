/*
 * Static extension helpers covering several areas: axis-wise transform position setters, vector
 * swizzles, line geometry, random picking and shuffling, ordinal and abbreviated number text,
 * random integer splitting, range tests, UI alpha, rect overlap, viewport visibility, and mesh
 * vertex colouring from colours or packed codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo
{
	public static class RubyExtensionMethods
	{
		#region Vector2 Methods

		public static void SetX(this Transform transform, float x)
		{
			// Position comes back as a struct copy, so it is edited and written back whole;
			// changing the copy alone would not move the transform.
			var pos = transform.position;
			pos.x = x;
			transform.position = pos;
		}

		public static void SetY(this Transform transform, float y)
		{
			var pos = transform.position;
			pos.y = y;
			transform.position = pos;

		}

		public static void SetZ(this Transform transform, float z)
		{
			var pos = transform.position;
			pos.z = z;
			transform.position = pos;
		}

		public static void SetXY(this Transform transform, Vector2 xy)
		{
			SetXY(transform, xy.x, xy.y);
		}

		public static void SetXY(this Transform transform, float x, float y)
		{
			var pos = transform.position;
			pos.x = x;
			pos.y = y;
			transform.position = pos;
		}

		public static void SetXZ(this Transform transform, Vector2 xz)
		{
			SetXZ(transform, xz.x, xz.y);
		}

		public static void SetXZ(this Transform transform, float x, float z)
		{
			var pos = transform.position;
			pos.x = x;
			pos.z = z;
			transform.position = pos;
		}

		public static Vector2 xy(this Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static Vector2 xz(this Vector3 v)
		{
			return new Vector2(v.x, v.z);
		}

		public static Vector3 xy0(this Vector2 v)
		{
			return new Vector3(v.x, v.y, 0);
		}

		public static float AngleTo(this Vector2 v1, Vector2 v2)
		{
			float d1 = Helper.DirectionToDegree(v1);
			float d2 = Helper.DirectionToDegree(v2);
			// Signed difference of the two headings, not wrapped into any range.
			return d2 - d1;
		}

		public static float DistanceToLine(this Vector3 v, Vector3 origin, Vector3 direction)
		{
			// The cross product's magnitude is the distance times the direction's length, so this
			// is a true distance only for a unit-length direction; the Ray overload meets that
			// because Ray keeps its direction normalised.
			return Vector3.Cross(direction, v - origin).magnitude;
		}

		public static float DistanceToLine(this Vector3 v, Ray ray)
		{
			return v.DistanceToLine(ray.origin, ray.direction);
		}

		public static Vector3 NearestPointOnLine(this Vector3 v, Vector3 origin, Vector3 direction)
		{
			// Normalising lets the dot product below be the signed distance along the line, so
			// direction may have any non-zero length.
			direction.Normalize();
			v = v - origin;
			float d = Vector3.Dot(v, direction);
			return origin + direction * d;
		}

		public static Vector3 NearestPointOnLine(this Vector3 v, Ray ray)
		{
			return v.NearestPointOnLine(ray.origin, ray.direction);
		}
		#endregion
		#region List

		public static T GetRandom<T>(this IEnumerable<T> list)
		{
			return GetRandom(list, null);
		}

		public static T GetRandom<T>(this IEnumerable<T> list, Func<T, bool> predicate, int trials = 10)
		{
			T obj = default(T);

			// Returns default(T) for an empty sequence or once trials reaches zero; each rejected
			// pick recurses with one trial fewer.
			if (list.Count() < 1 || trials == 0)
			{
				return obj;
			}

			var randomIdx = UnityEngine.Random.Range(0, list.Count());

			obj = list.ElementAt(randomIdx);
			if (predicate != null)
			{
				if (!predicate(obj))
				{
					return GetRandom(list, predicate, --trials); // may not find element.
				}
			}

			return obj;
		}

		public static void Shuffle<T>(this IList<T> list)
		{
			// Fisher-Yates: walking n down from the end, each slot swaps with a random index in
			// 0..n inclusive, since the integer Random.Range excludes its upper bound.
			int n = list.Count;
			while (n > 1)
			{
				n--;
				int k = UnityEngine.Random.Range(0, n + 1);
				T value = list[k];
				list[k] = list[n];
				list[n] = value;
			}
		}

		public static int GetRandomIndex<T>(this IEnumerable<T> list, Func<T, bool> predicate, int trials = 50)
		{
			// Same retry scheme as GetRandom, but with fifty trials by default and -1 for an empty
			// sequence or no accepted pick.
			if (list.Count() < 1 || trials == 0)
			{
				return -1;
			}

			var randomIdx = UnityEngine.Random.Range(0, list.Count());

			var obj = list.ElementAt(randomIdx);
			if (predicate != null)
			{
				if (!predicate(obj))
				{
					return GetRandomIndex(list, predicate, --trials); // may not find element.
				}
			}

			return randomIdx;
		}
		#endregion
		#region Math

		public static string GetOrderText(this int index)
		{
			string txt = string.Empty;

			// Teens by the last two digits take th, so 11, 12 and 113 give 11th, 12th and 113th,
			// while 21, 22 and 103 give 21st, 22nd and 103rd through the last digit.
			var mod = index % 100;

			if (mod > 10 && mod < 20)
			{
				txt = string.Format("{0}th", index);
			}
			else
			{
				mod = mod % 10;

				switch (mod)
				{
					case 1:
						txt = string.Format("{0}st", index);
						break;
					case 2:
						txt = string.Format("{0}nd", index);
						break;
					case 3:
						txt = string.Format("{0}rd", index);
						break;
					default:
						txt = string.Format("{0}th", index);
						break;
				}
			}

			return txt;
		}

	    public static string AbbrivateNum(this float num)
	    {
	        return AbbrivateNum(Mathf.FloorToInt(num));
	    }
   
        public static string AbbrivateNum(this int num)
        {
            if (num < 1000)
            {
                return $"{string.Empty}{num}";
            }

            // exp counts groups of three digits: 2500 gives exp 1 and scales to 2.50 with the
            // first suffix letter, giving 2.50k.
            var exp = (int)(Mathf.Log(num) / Mathf.Log(1000));
            return $"{num / Mathf.Pow(1000, exp):0.00}{"kmbtqQZM".ElementAt(exp - 1)}";
        }

	    public static string AbbrivateNum(this ulong num)
	    {
	        if (num < 1000)
	        {
	            return $"{string.Empty}{num}";
	        }

	        var exp = (int) (Math.Log(num) / Math.Log(1000));
	        var val = string.Format("{0:0.00}", num / Math.Pow(1000, exp));

	        // Keeping four characters and dropping a trailing point leaves three significant
	        // digits: 123456 formats as 123.46, is cut to 123. and trimmed to 123k, while 1500
	        // stays 1.50k.
	        val = val.Substring(0, 4).Trim('.');

	        return $"{val}{"kmbtqQZM".ElementAt(exp - 1)}";
	    }

	    public static string AbbrivateNum(this double num)
	    {
	        if (num < 1000)
	        {
	            return $"{string.Empty}{num}";
	        }

	        var exp = (int) (Math.Log(num) / Math.Log(1000));
	        var val = string.Format("{0:0.00}", num / Math.Pow(1000, exp));

	        val = val.Substring(0, 4).Trim('.');

	        return $"{val}{"kmbtqQZM".ElementAt(exp - 1)}";
	    }

	    public static int[] Distribute(this int val, int distAmount)
		{
			// Splits val into distAmount random parts. Each part is val / distAmount plus a random
			// offset of up to half that share either way, and the last part takes whatever
			// remains.
			if (distAmount <= 1)
			{
				return new int[] { val };
			}


			// Raising val gives every share at least one unit; the parts then add up to
			// distAmount, not the smaller input, so 2 split into 3 gives 1, 1, 1.
			if (val < distAmount)
			{
				val = distAmount;
			}

			int[] newArr = new int[1];

			var item = val / distAmount;

			int halfVal = item / 2;
			// For 10 over 3, the share is 3 and half is 1, so the first part is 2 to 4; taking 4
			// leaves 6 for two parts, for example 3 and 3.
			int ramDist = item + UnityEngine.Random.Range(-1 * halfVal, halfVal + 1);
			newArr[0] = ramDist;

			val = val - ramDist;

			return AddRange(newArr, Distribute(val, distAmount - 1));
		}

		public static int[] AddRange(this int[] a, int[] b)
		{
			int[] c = new int[a.Length + b.Length];

			Array.Copy(a, c, a.Length);

			Array.ConstrainedCopy(b, 0, c, a.Length, b.Length);

			return c;
		}

		public static bool Between(this int x, int min, int max, bool inclusive = false)
		{
			// Ends are excluded unless inclusive is true: 5 lies between 1 and 5 only when
			// inclusive.
			return inclusive ? x <= max && x >= min : x < max && x > min;
		}

		public static bool Between(this float x, float min, float max, bool inclusive = false)
		{
			return inclusive ? x <= max && x >= min : x < max && x > min;
		}
		#endregion
		#region GUI

		public static void SetAlpha(this Graphic graphic, float a)
		{
			var col = graphic.color;
			col.a = a;
			graphic.color = col;
		}

		public static bool CollidesWith(this Rect r1, Rect r2)
		{
			// Treats x and y as the rect's centre rather than its corner, matching SimpleRect,
			// which stores a world position there.
			float r1HalfWidth = r1.width / 2;
			float r2HalfWidth = r2.width / 2;

			float r1HalfHeight = r1.height / 2;
			float r2HalfHeight = r2.height / 2;

			float r1MinX = r1.x - r1HalfWidth;
			float r2MinX = r2.x - r2HalfWidth;

			float r1MaxX = r1.x + r1HalfWidth;
			float r2MaxX = r2.x + r2HalfWidth;


			float r1MaxY = r1.y + r1HalfHeight;
			float r2MaxY = r2.y + r2HalfHeight;

			float r1MinY = r1.y - r1HalfHeight;
			float r2MinY = r2.y - r2HalfHeight;

			// Collision needs overlap on both axes; edges that merely touch still count, because
			// the separation tests are strict.
			var condX = !(r1MaxX < r2MinX || r1MinX > r2MaxX);
			var condY = !(r1MaxY < r2MinY || r1MinY > r2MaxY);

			return condX && condY;
		}

		public static Rect SimpleRect(this RectTransform t)
		{
			Rect r = new Rect();
			r.x = t.position.x;
			r.y = t.position.y;
			r.width = t.rect.width;
			r.height = t.rect.height;

			return r;
		}
		public static bool IsVisibleToCamera(this Transform transform, Camera camera)
		{
			if (!transform || !camera)
			{
				return false;
			}

			Vector3 viewportPoint = camera.WorldToViewportPoint(transform.position);
			// Viewport x and y run 0 to 1 across the view and z is depth ahead of the camera, so
			// this holds only for a position strictly inside the frame and in front; only the
			// pivot point is tested, not any bounds.
			if ((viewportPoint.z > 0.0f) && (0.0f < viewportPoint.x) &&
				(1.0f > viewportPoint.x) && (0.0f < viewportPoint.y) &&
				(1.0f > viewportPoint.y))
			{
				return true;
			}

			return false;
		}
		#endregion
		#region Meshes

		public static void ChangeMeshColor<T>(this T comp, Color color) where T:Component
		{
            MeshFilter meshFilter = comp.GetComponent<MeshFilter>();
            if (meshFilter != null)
            {
                Mesh mesh = meshFilter.mesh;
                if (mesh != null)
                {
                    Color[] colors = mesh.colors;

                    // A mesh without vertex colours returns an empty array, so one entry per
                    // vertex is made before filling.
                    if (colors.Length <= 0)
                    {
                        colors = new Color[mesh.vertices.Length];
                    }

                    for (int i = 0; i < colors.Length; i++)
                    {
                        colors[i] = color;
                    }
                    mesh.colors = colors;
                }
            }
        }
        public static void ChangeMeshColor<T>(this T comp, Color32 color) where T : Component
        {
	        var col = (Color) color;
            ChangeMeshColor(comp, col);
        }

        public static void ChangeMeshColor<T>(this T comp, uint colorCode) where T : Component
        {
            ChangeMeshColor(comp, colorCode.ToColor());
        }

        public static Color ToColor(this uint colorCode)
        {
            // Reads the code as 0xRRGGBBAA, with red in the top byte and alpha in the bottom, so
            // 0x00FF00FF is opaque green.
            byte r = Convert.ToByte((colorCode & 0xFF000000) >> 24);
            byte g = Convert.ToByte((colorCode & 0x00FF0000) >> 16);
            byte b = Convert.ToByte((colorCode & 0x0000FF00) >> 8);
            byte a = Convert.ToByte((colorCode & 0x000000FF));

            return new Color32(r, g, b, a);
        }

        public static Color ToColor(this int colorCode)
        {
            return ToColor((uint)colorCode);
        }

        public static Color ChangeAlpha(this Color color, float alpha)
        {
            return new Color(color.r,color.g,color.b,alpha);
        }
		#endregion
	}
}
