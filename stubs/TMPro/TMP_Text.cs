// Stand-in for TextMeshPro's TMP_Text, written for this project: nothing is drawn.
using UnityEngine;

namespace TMPro;

public class TMP_Text : MonoBehaviour
{
    public string text;
}
