/*
 * Handles clicks on a TextMeshPro text. It finds the link tag under the pointer and opens a page
 * in an in-app browser for the recognized link IDs. Start caches the text component and the camera
 * used for hit testing, so it must run before clicks arrive.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.EventSystems;


/// <summary>
/// Opens a link from within Text Mesh Pro elements by clicking on the word.
/// </summary>
[RequireComponent(typeof(TextMeshProUGUI))]
public class OpenHyperlinks : MonoBehaviour, IPointerClickHandler
{

    private TextMeshProUGUI textMeshPro;

    private Canvas canvas;
    private Camera camera;

    void Start()
    {
        textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        canvas = gameObject.GetComponentInParent<Canvas>();

        // For a screen-space overlay canvas, TMP hit testing takes a null camera. Other render
        // modes use the canvas world camera.
        if (canvas.renderMode == RenderMode.ScreenSpaceOverlay)
            camera = null;
        else
            camera = canvas.worldCamera;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // The result is -1 when no link lies under the pointer.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, camera);

        if (linkIndex != -1)
        {
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];
            // Link IDs other than "id_1" and "id_2" are ignored.
            switch (linkInfo.GetLinkID())
            {
                case "id_1":
                    InAppBrowser.OpenURL("http://slinggame.example", new InAppBrowser.DisplayOptions { pageTitle = "Sling Drift" });
                    break;

                case "id_2":
                    InAppBrowser.OpenURL("http://slinggame.example", new InAppBrowser.DisplayOptions { pageTitle = "Sling Drift" });
                    break;

            }
        }
    }
}
