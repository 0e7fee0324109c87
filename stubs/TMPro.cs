// Stands in for TextMeshPro (namespace TMPro): text components, their link info and the link hit test.
// There is no text layout: FindIntersectingLink answers the link the host says is under the pointer.
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public struct TMP_LinkInfo
    {
        private string id;

        public TMP_LinkInfo(string id)
        {
            this.id = id;
        }

        public string GetLinkID() { return id; }
    }

    public class TMP_TextInfo
    {
        public TMP_LinkInfo[] linkInfo;
    }

    public class TMP_Text : MaskableGraphic
    {
        private static readonly Regex LinkTag = new Regex("<link=\"?([^\">]*)\"?>(.*?)</link>", RegexOptions.Singleline);

        public string text { get; set; } = "";

        public void SetText(string text) { this.text = text; }

        /// <summary>The &lt;link="id"&gt;text&lt;/link&gt; tags of the current text, in order.</summary>
        public TMP_TextInfo textInfo
        {
            get
            {
                MatchCollection matches = LinkTag.Matches(text ?? "");
                TMP_TextInfo info = new TMP_TextInfo { linkInfo = new TMP_LinkInfo[matches.Count] };
                for (int i = 0; i < matches.Count; i++)
                    info.linkInfo[i] = new TMP_LinkInfo(matches[i].Groups[1].Value);
                return info;
            }
        }
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>The world-space text: draws through the MeshRenderer it comes with.</summary>
    [RequireComponent(typeof(MeshRenderer))]
    public class TextMeshPro : TMP_Text
    {
        public Renderer renderer { get { return GetComponent<MeshRenderer>(); } }
    }

    public static class TMP_TextUtilities
    {
        /// <summary>Host setting: the index of the link under the pointer, -1 for none (reset with the engine).</summary>
        public static int HostLinkIndex = -1;

        static TMP_TextUtilities()
        {
            Engine.Resetting += () => HostLinkIndex = -1;
        }

        public static int FindIntersectingLink(TMP_Text text, Vector3 position, Camera camera) { return HostLinkIndex; }
    }
}
