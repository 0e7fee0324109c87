/*
 * Shows the mission list popup. Init builds one pooled button per mission, completing any mission
 * whose check passes, and registers UpdateButtons as the manager's update callback. A coroutine
 * then scrolls to the active mission and pops in a window of seven buttons. ScrollToNewMission
 * tweens toward the same scroll target, and CloseButtonPressed clears the callback before closing.
 */
using System.Collections;
using GarnoNo;
using GarnoNo.Popup;
using UnityEngine;
using UnityEngine.UI;

public class MissionsPopup : PopupBase
{
    [SerializeField]
    private RectTransform missionsList;
    [SerializeField]
    private ScrollRect scroll;

    private System.Collections.Generic.List<MissionButton> buttons;

    public void Init(float delay)
    {
        SoundManager.PlaySound(AudioTypes.Popup);
        buttons = new System.Collections.Generic.List<MissionButton>();
        var list = MonoSingleton<MissionsManager>.Instance.Missions.List;
        for (int i = 0; i < list.Count; i++)
        {
            var mission = list[i];
            // Completion runs before the button is built, so the button reads the mission after
            // any state change.
            if (mission.CompletionCheck())
            {
                mission.CompleteMission();
            }

            var button = MonoSingleton<ObjectPooler>.Instance.GetPooledObject<MissionButton>();
            button.transform.SetParent(missionsList);
            button.transform.localScale = Vector3.one;
            button.MissionInfo = mission;
            // Initialize gets a 1-based position, while IsActive takes the 0-based list index.
            button.Initialize(i + 1, MonoSingleton<MissionsManager>.Instance.IsActive(i));
            button.Popup = this;
            buttons.Add(button);

        }
        // Assigning replaces any earlier callback rather than adding to it.
        MonoSingleton<MissionsManager>.Instance.OnMissionsUpdate = UpdateButtons;
        StartCoroutine(HandleScrollAndPop(delay));
    }

    private IEnumerator HandleScrollAndPop(float delay)
    {
        // Waiting for the end of the frame and forcing a rebuild makes the content size include
        // the new buttons before a normalized scroll position is applied.
        yield return new WaitForEndOfFrame();
        LayoutRebuilder.ForceRebuildLayoutImmediate(scroll.content);
        int currentIndex = MonoSingleton<MissionsManager>.Instance.ActiveMission;
        // The value runs from 0 at index-1 = Count-3 to 1 at index-1 = 2, with 1 meaning the top.
        // Example: Count 20, index 10 gives InverseLerp(17, 2, 9) = 8/15 ≈ 0.53. Indexes up to 3
        // clamp to the top, and indexes from Count-2 clamp to the bottom.
        float lerped = Mathf.InverseLerp(MonoSingleton<MissionsManager>.Instance.Missions.List.Count - 3, 2, currentIndex - 1);
        OnScrollUpdate(lerped);

        int currentBig = 0;

        // Picks the first of seven buttons around the active one, clamped to the list ends.
        // Example: Count 20, index 10 gives buttons 7 to 13. This needs at least seven missions.
        if (currentIndex < 3)
        {
            currentBig = 0;
        }
        else if (currentIndex > MonoSingleton<MissionsManager>.Instance.Missions.List.Count - 4)
        {
            currentBig = MonoSingleton<MissionsManager>.Instance.Missions.List.Count - 7;
        }
        else
        {
            currentBig = currentIndex - 3;
        }

        float small_delay = 0.1f;
        var t = delay;
        // Each button starts popping in 0.1 s after the previous one, beginning at the given
        // delay.
        for (int i = currentBig; i < currentBig + 7; i++)
        {
            var button = buttons[i];
            button.PopIn(t);
            t += small_delay;
        }
    }

    public void ScrollToNewMission()
    {
        int currentIndex = MonoSingleton<MissionsManager>.Instance.ActiveMission;
        float lerped = Mathf.InverseLerp(MonoSingleton<MissionsManager>.Instance.Missions.List.Count - 3, 2, currentIndex - 1);
        // iTween calls OnScrollUpdate by name on this object with the interpolated value over 0.5
        // s.
        iTween.ValueTo(gameObject, iTween.Hash("from", scroll.verticalNormalizedPosition, "to", lerped, "time", 0.5f, "easetype", iTween.EaseType.easeOutSine, "onupdate", "OnScrollUpdate"));
    }

    private void OnScrollUpdate(float val)
    {
        scroll.verticalNormalizedPosition = val;
    }

    private void UpdateButtons()
    {
        // Refreshes every button's active flag; the manager invokes this through OnMissionsUpdate.
        for (int i = 0; i < buttons.Count; i++)
        {
            var button = buttons[i];
            button.Initialize(i + 1, MonoSingleton<MissionsManager>.Instance.IsActive(i));
        }
    }

    public void CloseButtonPressed()
    {
        // Clearing the callback stops the manager from calling into this popup after it closes.
        MonoSingleton<MissionsManager>.Instance.OnMissionsUpdate = null;
        Close();
    }
}
