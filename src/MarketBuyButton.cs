/*
 * Shows whether an item can be bought by setting the button background to full alpha or dimming it
 * to 40%, and remembers the last state for CanAfford.
 */
using GarnoNo;
using UnityEngine;
using UnityEngine.UI;

public class MarketBuyButton : RGMonoBehaviour
{
    [SerializeField] private Image buttonBackground;
    private bool canAffordToBuy;
    private bool hasSetInitialState = false;

    private void Start()
    {
        hasSetInitialState = false;
    }
    
    private void HighlightButton()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(1f);
    }

    private void NotEnoughCurrencyState()
    {
        buttonBackground.color = buttonBackground.color.ChangeAlpha(.4f);
    }

    public void SetAffordState(bool canAfford)
    {
        // Repeat calls with the same value are skipped only after a first call has applied a look,
        // so an initial false state still gets painted.
        if (canAffordToBuy == canAfford && hasSetInitialState) { return; }

        hasSetInitialState = true;
        
        canAffordToBuy = canAfford;

        if (canAffordToBuy)
        {
            HighlightButton();
        }else
        {
            NotEnoughCurrencyState();
        }
    }

    public bool CanAfford()
    {
        return canAffordToBuy;
    }
}
