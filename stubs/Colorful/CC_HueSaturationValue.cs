// Stand-in for the Colorful image effect CC_HueSaturationValue: plain, it keeps the hue it is given.
using UnityEngine;

public class CC_HueSaturationValue : MonoBehaviour
{
    public float hue;
}
