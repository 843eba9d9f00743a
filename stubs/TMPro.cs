// Stand-in for TextMesh Pro: a text, an input field that reports Enter through onSubmit, and a
// dropdown's selected index.
using UnityEngine;
using UnityEngine.Events;

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text { get; set; } = "";

        public void SetText(string sourceText, bool syncTextInputBox = true)
        {
            text = sourceText;
        }
    }

    public class TMP_InputField : MonoBehaviour
    {
        public string text { get; set; } = "";
        public UnityEvent<string> onSubmit { get; } = new UnityEvent<string>();
    }

    public class TMP_Dropdown : MonoBehaviour
    {
        public int value { get; set; }
    }
}
