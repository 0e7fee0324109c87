/*
 * Base for pooled objects: Activate enables the object and then calls Init; Deactivate calls
 * CleanUp while the object is still active, reparents it under the pooler and disables it.
 */
using UnityEngine;

namespace GarnoNo
{
    public abstract class PoolableObject : RGMonoBehaviour
    {
        public abstract void Init();
        public abstract void CleanUp();

        public void Activate()
        {
            gameObject.SetActive(true);
            Init();
        }

        public void Deactivate()
        {
            CleanUp();
            transform.SetParent(ObjectPooler.Instance.transform);
            gameObject.SetActive(false);
        }
    }
}
