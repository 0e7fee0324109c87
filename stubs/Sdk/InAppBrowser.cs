// Stands in for the in-app browser plugin: opening a page is recorded, nothing is shown.
using UnityEngine;

public static class InAppBrowser
{
    public class DisplayOptions
    {
        public string pageTitle;
    }

    public static void OpenURL(string url, DisplayOptions displayOptions)
    {
        Engine.Record("InAppBrowser: OpenURL " + url + (displayOptions == null ? "" : " \"" + displayOptions.pageTitle + "\""));
    }
}
