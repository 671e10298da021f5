/*
 * Makes the attached Image ignore clicks on pixels with alpha below 0.5.
 */
using UnityEngine;
using UnityEngine.UI;

public class alphaCast : MonoBehaviour
{
    void Start()
    {
        Image img = GetComponent<Image>();
        if (img)
        {
            img.alphaHitTestMinimumThreshold = 0.5f;
        }
    }
}
