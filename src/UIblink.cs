/*
 * Fades an Image's alpha up and down. b rises at speed and falls 1.5 times as fast, and it turns
 * around at 1 - limitMax and at limitMin. The starting color is kept and only its alpha is
 * replaced.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIblink : MonoBehaviour
{
    public float speed;
    private Image image;
    Color fcol;
    Color col;
    public float b;
    [Range(0.1f,0.9f)]
    public float limitMin, limitMax;
    bool switch_;

    private void Start()
    {
        image = GetComponent<Image>();
        fcol = image.color;
    }

    private void Update()
    {
        b += Time.deltaTime * speed * (switch_ ? -1.5f : 1f);
        // With limitMax 0.2 the fade turns downward once b reaches 0.8.
        if (!switch_ && b >= (1f - limitMax)) switch_ = true;
        if (switch_ && b <= limitMin) switch_ = false;
        col = fcol;
        col.a = b;
        image.color = col;
    }
}
