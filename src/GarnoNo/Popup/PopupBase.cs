/*
 * Base for popups. Close either waits and calls itself again, or fires OnClose, hands any pooled
 * children back to the pooler and destroys the popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace GarnoNo.Popup
{
    public class PopupBase : RGMonoBehaviour
    {
        public UnityAction<PopupBase> OnClose;

        public bool ShowBackground = true;

        public virtual void Close(float delay = 0f)
        {
            if (delay > 0)
            {
                // The delayed path calls Close again with no delay, so OnClose fires only after
                // the wait.
                StartCoroutine(DelayedClose(delay));
            }
            else
            {
                if (OnClose != null)
                {
                    OnClose(this);
                }

                // Pooled children are moved under the pooler first, so destroying this object does
                // not destroy them with it.
                var poolablgeObjects = transform.GetComponentsInChildren<PoolableObject>();
                foreach (var po in poolablgeObjects)
                {
                    po.transform.SetParent(MonoSingleton<ObjectPooler>.Instance.transform);
                    po.Deactivate();
                }

                gameObject.SetActive(false);
                Destroy(gameObject);
            }
        }

        public virtual void OnPreInit()
        {
            ShowBackground = true;
        }

        private IEnumerator DelayedClose(float delay)
        {
            yield return new WaitForSeconds(delay);
            Close();
        }
    }

}
