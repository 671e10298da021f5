/*
 * Redraws a slider's fill every frame so it grows out from a center point. A positive value
 * stretches the fill one way and a negative value turns it 180 degrees and stretches it the other
 * way, with the width in proportion to the value's size.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slider))]
[RequireComponent(typeof(RectTransform))]
public class SliderSwitcher : MonoBehaviour {

    Slider _slider;

    private float _sliderSize;

    private void Awake()
    {
        _slider = GetComponent<Slider>();
    }

    void Update () {

        UpdateSliderSense();
    }

    public void UpdateSliderSense()
    {
        // Pixels per slider unit are measured once and then cached, and zero means not yet
        // measured. For a width of 200 and a range of -1 to 1 this is 100, so a value of -0.5
        // gives a 50 wide fill.
        if (_sliderSize == 0)
        {
            _sliderSize = GetComponent<RectTransform>().rect.width;

            _sliderSize = _sliderSize / (_slider.maxValue - _slider.minValue);
        }

        _slider.fillRect.rotation = new Quaternion(0, 0, 0, 0);

        _slider.fillRect.pivot = new Vector2(_slider.fillRect.transform.parent.localPosition.x, _slider.fillRect.pivot.y);

        if (_slider.value > 0)
        {
            _slider.fillRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, _sliderSize * _slider.value);
        }
        else
        {
            // For a negative value the fill is flipped, so the size is negated to keep the width
            // positive.
            _slider.fillRect.Rotate(0, 0, 180);
            _slider.fillRect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, -1 * _sliderSize * _slider.value);
        }
        // After resizing, the fill goes back to its parent's origin.
        _slider.fillRect.localPosition = new Vector3(0, 0, 0);
    }
}
