/*
 * Keeps a Slider and an InputField showing the same value within min and max, and raises Onchange
 * after a change from either.
 */
using UnityEngine;
using UnityEngine.UI;

public class MySlider : MonoBehaviour 
{
	public float min;
	public float max;
	public float value;

	public Slider Slider;
	public InputField InputField;
	[SerializeField]
	public Event Onchange;
	[System.Serializable]
	public class Event : UnityEngine.Events.UnityEvent <float> {};
	void Start()
	{
		Slider.maxValue = max;
		Slider.minValue = min;
		Slider.value = value;
		InputField.text = value.ToString();

		Slider.onValueChanged.AddListener(delegate (float a){
			value = Slider.value;
			InputField.text = value.ToString();

			if(Onchange != null)
				Onchange.Invoke(value);
		});

		InputField.onEndEdit.AddListener(delegate (string a)
		{
			float parsed;
			// Unparseable text falls back to the previous value; with min 0 and max 10, "15"
			// becomes 10.
			if(!float.TryParse(InputField.text, out parsed))
				parsed = value;
			float v = Mathf.Clamp(   parsed, min, max   );
			InputField.text = v.ToString();
			value = v;
			// Set without notify so the slider listener does not raise Onchange a second time.
			Slider.SetValueWithoutNotify(value);
			Onchange.Invoke(value);
		});
	}



	public void setOn(bool state)
	{
		Slider.interactable = state;
		InputField.interactable = state;
	}
}
