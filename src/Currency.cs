/*
 * Shows the player's ruby balance. VisibleCurrency drives the text, and Sync copies the stored
 * balance into it. SetValuePermanent and AddValueWithAnimation change the stored balance and raise
 * OnCurrencyUpdate. During an animated add, the displayed number catches up as each spawned ruby
 * reaches the icon and OnRubyReach adds its amount.
 */
using UnityEngine;
using TMPro;
using GarnoNo;
using UnityEngine.Events;

public class Currency : RGMonoBehaviour
{
    [SerializeField]
    private Camera uiCamera;
    [SerializeField]
    private TextMeshProUGUI valueText;
    [SerializeField]
    private RubyFlowHandler rubyFlow;
    [SerializeField]
    private Transform rubyIconTransform;

    /// <summary>
    /// It's being invoked when increase rubies
    /// </summary>
    public UnityAction OnCurrencyUpdate;

    public RubyFlowHandler RubyFlow
    {
        get
        {
            return rubyFlow;
        }
    }

    public int VisibleCurrency
    {
        get
        {
            return visibleCurrency;
        }
        set
        {
            visibleCurrency = value;
            UpdateUI();
        }
    }
    private int visibleCurrency;

    // Use this for initialization
    void Start()
    {
        Sync();
        SetupRubyFlow();
    }

    public void Sync()
    {
        VisibleCurrency = CarUserDataManager.Instance.Currency;
    }

    public void UpdateUI()
    {
        valueText.SetText(VisibleCurrency.ToString());
    }

    public void IncreaseVisibleCurrency(int amount)
    {
        VisibleCurrency += amount;
    }

    public void SetValuePermanent(int value)
    {
        CarUserDataManager.Instance.Currency = value;
        Sync();

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }
    }

    public void AddValueWithAnimation(Transform rubyStartingPos, int claimedRubies, bool isDistorted = true)
    {
        // The stored balance changes immediately; only the displayed number lags behind the
        // animation.
        CarUserDataManager.Instance.Currency += claimedRubies;

        // Example: 300 rubies gives 300/15 = 20, so the divisor stays 15; 100 gives 6.67, below
        // 10, so the divisor becomes 100/10 = 10. The ulong cast truncates, so fewer than 10
        // rubies yields 0.
        float batchDivisor = 15;

        if (claimedRubies / batchDivisor < 10)
        {
            batchDivisor = claimedRubies / 10f;
        }

        if (isDistorted)
        {
            rubyFlow.SpawnRubyFlowDistorted((ulong)claimedRubies, (ulong)batchDivisor, 50, rubyStartingPos, rubyIconTransform);
        }
        else
        {
            rubyFlow.SpawnRubyFlowTwoStep((ulong)claimedRubies, (ulong)batchDivisor, 50, rubyStartingPos, rubyIconTransform);
        }

        if (OnCurrencyUpdate != null)
        {
            OnCurrencyUpdate();
        }
    }

    private void SetupRubyFlow()
    {
        rubyFlow.SetReferenceCamera(uiCamera).AddOnRubyReach(OnRubyReach);
    }

    private void OnRubyReach(ulong amount)
    {
        SoundManager.PlaySound(AudioTypes.RubyCollect);

        IncreaseVisibleCurrency((int)amount);
    }

}
