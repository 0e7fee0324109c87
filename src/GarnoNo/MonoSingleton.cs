using UnityEngine;

namespace GarnoNo
{
	/// <summary>
	/// Instance is the scene's object of type T (or a subclass), looked up on first use and again
	/// once the cached one is destroyed; null while there is none. Init runs once per object, when
	/// it is first found, so it has run before anything reads that object through Instance. There
	/// is no Awake here: subclasses declare their own.
	/// </summary>
	public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					// Cached before Init, so Init may read Instance itself.
					instance = FindObjectOfType<T>();
					if (instance != null)
					{
						(instance as MonoSingleton<T>).Init();
					}
				}
				return instance;
			}
		}

		/// <summary>
		/// Hook for subclasses; the base has nothing to set up.
		/// </summary>
		public virtual void Init()
		{
		}
	}
}
