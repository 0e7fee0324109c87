/*
 * Keeps reusable PoolableObject instances grouped by the full name of their runtime type, spawning
 * the configured amount of each in Start and parenting them under this object. An instance counts
 * as free while its GameObject is inactive in the hierarchy. GetPooledObject activates the first
 * free instance and spawns another only when the matching item allows expansion. Giving an object
 * back means deactivating it, and CallAllPooledObjects does that for every spawned instance at
 * once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace GarnoNo
{
	public class ObjectPooler : MonoSingleton<ObjectPooler>
	{
		/// <summary>
		/// The objects we want to pool and amount to instantiate.
		/// </summary>
		public List<ObjectPoolItem> ItemsToPool;
		/// <summary>
		/// The object pool dictionary
		/// </summary>
		public Dictionary<string, List<PoolableObject>> PoolDictionary;
		public List<PoolableObject> PooledObjects;

		/// <summary>
		/// PoolDictionary is created here, so lookups through GetPooledObject need Start to have
		/// run first.
		/// </summary>
		void Start()
		{
			PoolDictionary = new Dictionary<string, List<PoolableObject>>();

			foreach (var item in ItemsToPool)
			{
				for (int i = 0; i < item.AmountToPool; i++)
				{
					SpawnObject(item);

				}
			}
		}

		void Awake()
		{
		}
		
		public static void CallAllPooledObjects()
		{
			foreach (var obj in Instance.PooledObjects)
			{
				obj.Deactivate();
				obj.transform.SetParent(Instance.transform);
			}
		}

		public PoolableObject GetPooledObject(string typeName)
		{
			PoolableObject po = null;
			var list = GetList(typeName);
			if (list != null)
			{
				// Inactive means free, so an existing instance is always reused before a new one
				// is spawned.
				po = list.FirstOrDefault(o => !o.gameObject.activeInHierarchy);

				if (po == null)
				{
					var item = ItemsToPool.FirstOrDefault(o => o.ObjectToPool.GetType().FullName == typeName);
					if (item.ShouldExpand)
					{
						po = SpawnObject(item);
					}
				}
				
				if (po != null)
				{
					po.Activate();
				}
			}


			return po;
		}

		public T GetPooledObject<T>() where T : Component
		{
			// The key is the exact full name of T, so T must be the pooled object's own runtime
			// type, not a base class.
			var pooledObject = GetPooledObject(typeof(T).FullName);
			
			var component = pooledObject != null ? pooledObject.GetComponent<T>() : null;
			if (component == null)
			{
				Debug.LogError("Component: " + typeof(T) + " does not exist in PooledObject.");
				if (pooledObject != null)
				{
					// Deactivating hands the unusable instance back to the pool instead of leaving
					// it claimed.
					pooledObject.Deactivate();
				}
			}
			
			return component;
		}

		List<PoolableObject> GetList(string type)
		{
			List<PoolableObject> list = null;
			if (PoolDictionary.ContainsKey(type))
			{
				list = PoolDictionary[type];
			}
			return list;
		}

		PoolableObject SpawnObject(ObjectPoolItem item)
		{
			var po = Instantiate(item.ObjectToPool);

			po.gameObject.SetActive(false);
			po.transform.SetParent(transform);

			var list = GetList(item.ObjectToPool.GetType().FullName);
		
			if (list == null)
			{
				list = new List<PoolableObject>();
				PoolDictionary.Add(item.ObjectToPool.GetType().FullName, list);
			}

			list.Add(po);
			PooledObjects.Add(po);

			return po;
		}
	}
}
