/*
 * Marks the chosen Graphic's vertices dirty every frame so its mesh rebuilds; Reset fills it from
 * this object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace GarnoNo.UIGradient
{
    public class SetDirty : MonoBehaviour
    {
        public Graphic m_graphic;

        private void Reset()
        {
            m_graphic = GetComponent<Graphic>();
        }

        private void Update()
        {
            m_graphic.SetVerticesDirty();
        }
    }
}
