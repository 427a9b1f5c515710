// Stand-in for Unity's UI package: a text that holds its string; nothing is drawn.
namespace UnityEngine.UI;

public class Text : Behaviour
{
    public string text = "";
}
