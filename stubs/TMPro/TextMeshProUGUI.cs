// Stand-in for TextMeshPro's TextMeshProUGUI: a TextMeshPro text on a UI canvas; keeps its values
// and draws nothing.
namespace TMPro
{
    /// <summary>
    /// A UI text; all it holds comes from TMP_Text.
    /// </summary>
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
