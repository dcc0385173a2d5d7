// Stand-in for TextMesh Pro (TMPro): the input field whose text the lobby reads.
using UnityEngine;

namespace TMPro
{
    /// <summary>
    /// Plain field here; TMPro's text property setter also raises onValueChanged.
    /// </summary>
    public class TMP_InputField : MonoBehaviour
    {
        public string text = "";
    }
}
