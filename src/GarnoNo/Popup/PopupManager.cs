/*
 * Animates popups onto a shared parent and manages one shared backdrop behind them. Show records
 * the popup in activePopups, hooks its OnClose, and starts StartAnimation. StartAnimation waits
 * the optional delay, then places the popup and grows it to full size. If the popup asks for a
 * background, it also brings up the blur or dark image chosen by bgType. The backdrop fades in
 * only when it is not already showing. It is switched off at once when the last open popup that
 * wants a background closes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine.Events;

namespace GarnoNo.Popup
{
    public class PopupManager : MonoSingleton<PopupManager>
    {
        [SerializeField]
        private Transform parent;

        [SerializeField]
        private RawImage blurImage;

        [SerializeField]
        private Image darkBackground;

        /// <summary>
        /// Chooses which backdrop is used for popups whose ShowBackground is true; None shows
        /// nothing.
        /// </summary>
        public PopupBackgroundType bgType;

        /// <summary>
        /// Open popups in Show order. The list is created in Awake, so Show must not run before
        /// this object has woken.
        /// </summary>
        private List<PopupBase> activePopups;

        void Start()
        {
        }

        void Awake()
        {
            activePopups = new List<PopupBase>();
        }

        public void Show(PopupBase popup, float delay = 0)
        {
            // The popup counts as open from this call on, even while its start delay is still
            // running.
            activePopups.Add(popup);

            popup.OnClose += (PopupBase sender) => 
            {
                activePopups.Remove(sender);

                // Hides the backdrop only when no remaining open popup wants one, so closing a top
                // popup keeps the backdrop for a popup beneath that still shows it. The hide is
                // instant, with no fade.
                if(activePopups.Where(p => p.ShowBackground).Count() == 0)
                {
                    switch (bgType)
                    {
                        case PopupBackgroundType.None:
                            break;
                        case PopupBackgroundType.WithBlur:
                            blurImage.gameObject.SetActive(false);
                            break;
                        case PopupBackgroundType.WithDarkBG:
                            darkBackground.gameObject.SetActive(false);
                            break;
                    }
                }
            };

            StartCoroutine(StartAnimation(popup, delay));
        }

        IEnumerator StartAnimation(PopupBase popup, float delay)
        {
            if(delay > 0)
                yield return new WaitForSeconds(delay);

            popup.gameObject.SetActive(true);

            // Passing false keeps the popup's local values, so it takes the parent's space and is
            // then centred on it.
            popup.transform.SetParent(parent, false);
            popup.transform.localPosition = Vector3.zero;
            // Starts near zero so the tween grows it to full size over 0.25 s; easeOutBack
            // overshoots slightly past 1 before settling.
            popup.transform.localScale = new Vector3(0.001f, 0.001f, 0.001f);

            popup.OnPreInit();

            float time = 0.25f;

            iTween.Stop(popup.gameObject);
            iTween.ScaleTo(popup.gameObject, iTween.Hash(
                "scale", Vector3.one,
                "time", time,
                "islocal", true,
                "easetype", iTween.EaseType.easeOutBack
            ));
            if (popup.ShowBackground)
            {
                switch (bgType)
                {
                    case PopupBackgroundType.None:
                        break;
                    case PopupBackgroundType.WithBlur:
                        ShowBlur(time);
                        break;
                    case PopupBackgroundType.WithDarkBG:
                        ShowDarkBackground(time);
                        break;
                }
            }
        }

        void ShowDarkBackground(float duration)
        {
            // A backdrop already up from an earlier popup is left alone, so stacking popups does
            // not restart its fade.
            if(darkBackground.gameObject.activeInHierarchy)
            {
                return;
            }

            // Stops any value tween already running on the manager, so only this fade drives the
            // backdrop.
            iTween.Stop(this.gameObject);
            darkBackground.gameObject.SetActive(true);
            darkBackground.color = darkBackground.color.ChangeAlpha(0f);
            // Each frame iTween calls OnBackgroundColorUpdate by name with an alpha rising from 0
            // to 0.8, so renaming that method stops the fade.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", 0f,
                "time", duration,
                "to", 0.8f,
                "onupdate", "OnBackgroundColorUpdate"
            ));
        }

        void OnBackgroundColorUpdate(float val)
        {
            darkBackground.color = darkBackground.color.ChangeAlpha(val);
        }

        void ShowBlur(float duration)
        {
            if(blurImage.gameObject.activeInHierarchy)
            {
                return;
            }

            iTween.Stop(this.gameObject);
            blurImage.gameObject.SetActive(true);
            blurImage.color = blurImage.color.ChangeAlpha(0f);
            // Tweens the whole colour from the just-cleared current colour to an opaque light
            // grey, handing each step to OnBlurColorUpdate by name.
            iTween.ValueTo(this.gameObject, iTween.Hash(
                "from", blurImage.color,
                "time", duration,
                "to", new Color(0.7f, 0.7f, 0.7f, 1f),
                "onupdate", "OnBlurColorUpdate"
            ));
        }

        void OnBlurColorUpdate(Color value)
        {
            blurImage.color = value;
        }
    }

}
