// Stand-in for TextMeshPro's text label.
namespace TMPro;

public class TMP_Text : UnityEngine.MonoBehaviour
{
    public string text;
    public float fontSize;
}
