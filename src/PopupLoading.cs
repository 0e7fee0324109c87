/*
 * Empty popup type with no behaviour beyond the PopupBase it extends.
 */
using UnityEngine;
using GarnoNo.Popup;
using TMPro;


public class PopupLoading : PopupBase
{
    private void Start()
    {
    }

    private void Update()
    {
    }
}
