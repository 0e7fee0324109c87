/*
 * Popup variant whose count-up runs in ulong through Helper.Lerp rather than converting to int.
 * Init is overridden because the base class's routine is private, so this class must start its
 * own.
 */
using System.Collections;
using GarnoNo;

public class PopupIdleOfflineEarnings : PopupOfflineEarnings
{
    public override void Init(ulong rubyAmount)
    {
        rubyGained = rubyAmount;
        collectButton.interactable = false;
        StartCoroutine(ShowRoutine());
    }

    private IEnumerator ShowRoutine()
    {
        // Same timing as the base: the shown value rises from zero toward rubyGained over
        // AnimTime. Afterwards the exact total is written and collecting is enabled.
        float t = AnimTime;
        ulong count = 0;
        ulong maxCount = rubyGained;
        float timer = 0f;
        float counter;
        while (timer <= t)
        {
            counter = timer / t;
            var counterText = Helper.Lerp(count, maxCount, counter);

            if (WillAbbrivate)
            {
                amountText.text = counterText.AbbrivateNum();
            }
            else
            {
                amountText.text = counterText.ToString();
            }

            timer += TimeManager.DeltaTime;

            yield return null;
        }

        if (WillAbbrivate)
        {
            amountText.text = maxCount.AbbrivateNum();
        }
        else
        {
            amountText.text = maxCount.ToString();
        }
        collectButton.interactable = true;
        ShowRoutineFinished();
    }
}
