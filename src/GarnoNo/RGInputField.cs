/*
 * Input field that hides its placeholder while selected and shows it again when deselected, after
 * running the standard selection handling. A missing placeholder is skipped.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GarnoNo
{
    public class RGInputField : InputField 
    {
        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            HandleOnSelect();
        }

        private void HandleOnSelect()
        {
            if(placeholder != null)
                placeholder.enabled = false;
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            base.OnDeselect(eventData);
            HandleOnDeselect();
        }

        private void HandleOnDeselect()
        {
            if (placeholder != null)
                placeholder.enabled = true;
        }
    }
}
