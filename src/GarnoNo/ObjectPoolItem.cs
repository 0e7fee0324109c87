using System;

namespace GarnoNo
{
	/// <summary>
	/// One prefab of ObjectPooler.ItemsToPool: how many copies are made at start and whether the
	/// pool may grow past that.
	/// </summary>
	[Serializable]
	public class ObjectPoolItem
	{
		public PoolableObject ObjectToPool;
		public int AmountToPool;
		public bool ShouldExpand;
	}
}
