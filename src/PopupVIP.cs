/*
 * Subscription offer popup. Start relabels shared scene texts found by name and fills in the price
 * and terms. Init subscribes to purchase events and clears both flags that request this popup, and
 * the texts refresh when purchasing initializes. A completed purchase of the subscription product
 * closes the popup, and any close while the subscription is active opens the completion popup.
 * OnDisable removes the handlers.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using GarnoNo;
using GarnoNo.Popup;

public class PopupVIP : PopupBase
{
    [SerializeField] private TextMeshProUGUI buttonPriceText;
    [SerializeField] private TextMeshProUGUI termsText;
    [SerializeField] private PopupVIPComplete popupVIPCompleteTemplate;

    private void Start()
    {
        // GameObject.Find looks up active objects by path; a missing object is skipped without
        // error.
        GameObject carTextObject = GameObject.Find("CarListBg/CarListText");
        if (carTextObject != null)
        {
            carTextObject.GetComponent<TextMeshProUGUI>().SetText("VIP CARS");
        }

        GameObject headerObject = GameObject.Find("Header");
        if (headerObject != null)
        {
            // The header label goes to the first component found, in this order: UI TextMeshPro,
            // world-space TextMeshPro, then legacy Text.
            TextMeshProUGUI textComponent = headerObject.GetComponent<TextMeshProUGUI>();
            if (textComponent != null)
            {
                textComponent.SetText("VIP MEMBER");
            }
            else
            {
                TextMeshPro textMeshPro = headerObject.GetComponent<TextMeshPro>();
                if (textMeshPro != null)
                {
                    textMeshPro.text = "VIP MEMBER";
                }
                else
                {
                    Text legacyText = headerObject.GetComponent<Text>();
                    if (legacyText != null)
                    {
                        legacyText.text = "VIP MEMBER";
                    }
                }
            }
        }
        GetComponent<UnityEngine.UI.Image>().color = Color.black;
        UpdateTexts();
    }

    public override void OnPreInit()
    {
        base.OnPreInit();
        ShowBackground = false;
    }

    private void UpdateTexts()
    {
        // The price comes from PurchaseManager. UpdateTexts runs again on OnPurchaseInitialized,
        // so a price that arrives later replaces any earlier text.
        buttonPriceText.text = string.Format("3 day free trial, then {0} per week", MonoSingleton<PurchaseManager>.Instance.GetItemPriceText("com.belvotec.slingdrift.vip"));
        buttonPriceText.color = Color.green;
        // The title is centred with a TextMeshPro align rich-text tag.
        termsText.text = string.Format("<align=\"center\">Drift Me Subscription Terms</align>\n\nVIP Program offers a weekly subscription for " + MonoSingleton<PurchaseManager>.Instance.GetItemPriceText("com.belvotec.slingdrift.vip") + " after a 3 day free trial. If you buy this subscription, you will receive:\n" +
        "   + 3 new legendary cars\n" +
        "   + 200 % extra gems from daily gift\n" +
        "   + 200 % extra gems on level-up\n" +
        "   + Remove all ads\n" +
        "This is an auto renewable subscription. The payment is charged to your Google account after purchase confirmation. " +
        "Your subscription is renewed unless you turn it off at least 24 hours before the period ends." +
        "Your account will be charged for renewal as well.\n" +
        "\n");
    }


    public void Init()
    {
        SoundManager.PlaySound(AudioTypes.Popup);
        // These handlers are added on each Init and removed in OnDisable.
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseCompleted += OnPurchaseCompleted;
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseInitialized += OnPurchaseInit;
        CarUserDataManager.Instance.WillShowVIPPopup = false;
        CarUserDataManager.Instance.WillShowRoutineVIPPopup = false;
    }

    void OnPurchaseInit()
    {
        UpdateTexts();
    }

    private void OnPurchaseCompleted(string id)
    {
        // Only this product id closes the popup; other purchases are ignored.
        if (id == "com.belvotec.slingdrift.vip")
        {
            Close();
        }
    }

    public void OnPurchaseButtonTap()
    {
        MonoSingleton<PurchaseManager>.Instance.PurchaseVIP();
    }

    public void CloseButtonPressed()
    {
        Close();
    }

    public override void Close(float delay = 0)
    {
        // The base close runs first. Every close path, whether the button or a purchase, then
        // checks the subscription and shows the completion popup with the same delay.
        base.Close(delay);

        if (MonoSingleton<PurchaseManager>.Instance.IsSubActive)
        {
            var popup = Instantiate(popupVIPCompleteTemplate);
            MonoSingleton<PopupManager>.Instance.Show(popup, delay);
            popup.Init();
        }
    }

    private void OnDisable()
    {
        // Unsubscribing keeps the singleton manager from calling into a disabled popup.
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseCompleted -= OnPurchaseCompleted;
        MonoSingleton<PurchaseManager>.Instance.OnPurchaseInitialized -= OnPurchaseInit;
    }
}
