/*
 * Works out how much currency a player earned while away and passes it to callers through
 * registered callbacks. A UTC timestamp and a running total are cached in fields and persisted in
 * PlayerPrefs as strings. The timestamp is written on quit or through SetTimestamp. Callers
 * configure rate, cap and threshold with the chained setters, add callbacks, then call
 * ShowOfflineEarnings. That method measures elapsed seconds and converts them to an amount. It
 * then either reports the amount directly or opens a popup whose buttons route back into
 * CollectPressed and CollectDoublePressed, with the amount held in rubiesToCollect in between.
 */
using System;
using GarnoNo.Haptic;
using GarnoNo.Popup;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace GarnoNo
{
    public class OfflineEarningsHandler: MonoBehaviour
    {
        private static readonly string TimestampKey = "Timestamp";
        private static readonly string AccruedEarningsKey = "AccruedEarnings";

        
        private bool isTimestampLoaded;
        private DateTime timestamp;
        public DateTime Timestamp
        {
            get
            {
                // Read once from PlayerPrefs as a file-time string. When no value is stored, the
                // default is the current time, so a first run measures roughly zero elapsed
                // seconds.
                if(!isTimestampLoaded)
                {
                    string time = PlayerPrefs.GetString(TimestampKey, DateTime.UtcNow.ToFileTimeUtc().ToString());

                    long fileTime = Convert.ToInt64(time);
                    isTimestampLoaded = true;
                    timestamp = DateTime.FromFileTimeUtc(fileTime);
                }
                return timestamp;
            }
            // Writes through to PlayerPrefs without setting the loaded flag. A later first read
            // reloads the value just stored, which gives the same instant.
            set
            {
                PlayerPrefs.SetString(TimestampKey, value.ToFileTimeUtc().ToString());
                timestamp = value;
            }
        }

        private bool isAccruedEarningsLoaded;
        private ulong accruedEarnings;
        public ulong AccruedEarnings
        {
            get
            {
                if (!isAccruedEarningsLoaded)
                {
                    isAccruedEarningsLoaded = true;
                    // Kept as a decimal string because PlayerPrefs has no 64-bit integer type; a
                    // missing key reads as zero.
                    string value = PlayerPrefs.GetString(AccruedEarningsKey, "0");
                    accruedEarnings = Convert.ToUInt64(value);
                }
                return accruedEarnings;
            }
            set
            {
                accruedEarnings = value >= 0 ? value : 0;
                PlayerPrefs.SetString(AccruedEarningsKey, accruedEarnings.ToString());
            }
        }

        [SerializeField] private PopupOfflineEarnings offlineEarningsPopUpTemplate;
        [SerializeField] private UnityEngine.UI.Image RubyPosition;
        [SerializeField] private float AnimTime = 2f;
        public Transform GetRubyTransform()
        {
            return RubyPosition.transform;
        }

        private CanvasGroup _cg;

        private CanvasGroup cg
        {
            get { return _cg ?? (_cg = GetComponent<CanvasGroup>()); }
        }

        private ulong rubiesToCollect;
        private ulong maximumSecondsAllowed;
        private ulong rubiesPerSecond;
        private ulong minimumSecondsToShowPanel;

        private UnityAction<ulong> OnCollectButtonPress;
        private UnityAction<PopupBase> OnCollectDoubleButtonPress;
        private UnityAction<ulong> OnCalculationFinish;
        private UnityAction<ulong> OnShortTermEarnings;

        /// <summary>
        /// Returns seconds to add on top of the capped elapsed time, given the saved timestamp.
        /// </summary>
        public delegate ulong ExtraSecondsOverride(DateTime timestamp);

        /// <summary>
        /// Inside this class the bare name UnityAction means this bool-returning delegate, not the
        /// one from UnityEngine.Events. The generic UnityAction&lt;T&gt; fields still refer to the
        /// library type, since they differ in arity.
        /// </summary>
        public delegate bool UnityAction();

        public delegate ulong UnityAction_ulong(ulong value);
        /// <summary>
        /// When several callbacks are added to one of these value-returning delegates, invoking it
        /// returns only the last one's result.
        /// </summary>
        private UnityAction ShortTermOverride;
        private UnityAction_ulong CalculationModify;
        private ExtraSecondsOverride ExtraSecondsOverrideMethod;

        /// <summary>
        /// Each Add and Set method returns this so configuration can be chained in one expression.
        /// </summary>
        public OfflineEarningsHandler AddOnCollectButtonPress(UnityAction<ulong> callback)
        {
            OnCollectButtonPress += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnCollectDoubleButtonPress(UnityAction<PopupBase> callback)
        {
            OnCollectDoubleButtonPress += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnShortTermEarnings(UnityAction<ulong> callback)
        {
            OnShortTermEarnings += callback;
            return this;
        }

        public OfflineEarningsHandler AddOnCalculationFinish(UnityAction<ulong> callback)
        {
            OnCalculationFinish += callback;
            return this;
        }

        public OfflineEarningsHandler AddShortTermOverride(UnityAction callback)
        {
            ShortTermOverride += callback;
            return this;
        }

        public OfflineEarningsHandler AddCalculationModify(UnityAction_ulong callback)
        {
            CalculationModify += callback;
            return this;
        }

        public OfflineEarningsHandler AddExtraSecondsOverride(ExtraSecondsOverride callback)
        {
            ExtraSecondsOverrideMethod += callback;
            return this;
        }

        public OfflineEarningsHandler SetMaximumSecondsAllowed(ulong seconds)
        {
            maximumSecondsAllowed = seconds;
            return this;
        }

        public OfflineEarningsHandler SetRubiesPerSecond(ulong rps)
        {
            rubiesPerSecond = rps;
            return this;
        }

        public OfflineEarningsHandler SetMinimumSecondsToShowPanel(ulong seconds)
        {
            minimumSecondsToShowPanel = seconds;
            return this;
        }

        private ulong elapsedSeconds
        {
            get
            {
                DateTime timestamp = Timestamp;
                DateTime current = DateTime.UtcNow;
                TimeSpan timeElapsedSpan = current.Subtract(timestamp);
                double totalSeconds = timeElapsedSpan.TotalSeconds;
                // A negative span, such as after the device clock moves back, counts as zero. The
                // cast drops fractional seconds.
                ulong timeElapsed = (ulong) (totalSeconds > 0 ? totalSeconds : 0);
                // The cap applies before the extra seconds, so those are never limited, and with
                // maximumSecondsAllowed left at zero only the extra seconds count. Example: 10800
                // s away with a 7200 s cap and 600 extra gives 7800.
                timeElapsed = timeElapsed <= maximumSecondsAllowed ? timeElapsed : maximumSecondsAllowed;
                if (ExtraSecondsOverrideMethod != null)
                {
                    timeElapsed += ExtraSecondsOverrideMethod(timestamp);
                }
                return timeElapsed;
            }
        }

        public void ShowOfflineEarnings()
        {
            ulong timeElapsed = elapsedSeconds;
            ulong timeEarning = CalculateEarnings(timeElapsed);

            // Reported even when the amount is zero, since this runs before the early return.
            if (OnCalculationFinish != null)
            {
                OnCalculationFinish(timeEarning);
            }
            else
            {
                Debug.Log("OnCalculationFinish not assigned!");
            }

            // Earnings are unsigned, so only exactly zero stops here; nothing is stored or shown
            // in that case.
            if (timeEarning <= 0)
            {
                return;
            }

            // Stored before either branch because ShortTermEarnings and the popup's collect
            // callback read this field later.
            rubiesToCollect = timeEarning;
            // The threshold is compared with the total including extra seconds. An override
            // returning true forces the short path even for long absences.
            if (timeElapsed < minimumSecondsToShowPanel || (ShortTermOverride != null && ShortTermOverride()))
            {
                ShortTermEarnings();
            }
            else
            {
                PopupOfflineEarnings popupOfflineEarnings = Instantiate(offlineEarningsPopUpTemplate);
                popupOfflineEarnings.OnButtonTap += CollectPressed;
                popupOfflineEarnings.OnDoubleButtonTap += CollectDoublePressed;
                // If the popup is dismissed by the app resuming, the amount is still reported
                // through the short-term callback.
                popupOfflineEarnings.OnKillPopup += ShortTermEarnings;
                // AnimTime is set before Init because Init starts the count-up that reads it.
                popupOfflineEarnings.AnimTime = AnimTime;
                MonoSingleton<PopupManager>.Instance.Show(popupOfflineEarnings);
                popupOfflineEarnings.Init(rubiesToCollect);
            }
        }

        private void ShortTermEarnings()
        {
            if (OnShortTermEarnings != null)
            {
                OnShortTermEarnings(rubiesToCollect);
            }
            else
            {
                Debug.LogWarning("OnShortTermEarnings not assigned!");
            }
        }

        private ulong CalculateEarnings(ulong seconds)
        {
            if (CalculationModify != null)
            {
                // The modifier changes the seconds, not the amount. For example, 7800 s at 3 per
                // second gives 23400.
                seconds = CalculationModify(seconds);
            }

            ulong timeEarnings = rubiesPerSecond * seconds;
            return timeEarnings;
        }

        /// <summary>
        /// Passes the amount saved by the latest ShowOfflineEarnings, so it must run after that
        /// call.
        /// </summary>
        public void CollectPressed()
        {
            if (OnCollectButtonPress != null)
            {
                OnCollectButtonPress(rubiesToCollect);
            }
            else
            {
                Debug.LogWarning("OnCollectButtonPress not assigned!");
            }
        }

        /// <summary>
        /// Forwards the popup itself rather than an amount; the callback can read the amount from
        /// the popup's rubyGained.
        /// </summary>
        public void CollectDoublePressed(PopupBase sender)
        {
            if (OnCollectDoubleButtonPress != null)
            {
                OnCollectDoubleButtonPress(sender);
            }
            else
            {
                Debug.LogWarning("OnCollectButtonPress not assigned!");
            }
        }

        /// <summary>
        /// The quit time saved here is what the next session's elapsed calculation measures from.
        /// </summary>
        private void OnApplicationQuit()
        {
            SetTimestamp();
        }

        /// <summary>
        /// Public so callers can restart the offline interval at other moments than quitting.
        /// </summary>
        public void SetTimestamp()
        {
            Timestamp = DateTime.UtcNow;
        }
    }
}
