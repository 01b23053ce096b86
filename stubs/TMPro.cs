// Stand-in for TextMeshPro, which is not on these machines: a text that holds its string and alpha and draws nothing.
using UnityEngine;

namespace TMPro
{
    public class TextMeshProUGUI : Component
    {
        public string text = "";
        public float alpha = 1;
    }
}
