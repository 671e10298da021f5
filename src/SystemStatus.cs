/*
 * Every ten seconds of frame time it updates a clock label, scales a battery bar and shows or
 * hides a charging icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemStatus : MonoBehaviour
{
	public Text timeText;
	public Text projectText;
     
	public RectTransform batterieRect;
	public Image batterieCharging;

	private Vector2 bv=Vector2.one;

	private float t;
	
    private void Start()
    {
		// Starting at the threshold makes the first LateUpdate refresh right away.
		t = 10;
    }
	 
	private void LateUpdate ()
	{
		t += Time.deltaTime;
    		if(t >= 10f)
		{
			var time = System.DateTime.Now.TimeOfDay;
			timeText.text = time.Hours.ToString("00") + ":" + time.Minutes.ToString("00");
				
			// batteryLevel runs from 0 to 1 and scales only x, so 0.4 gives a bar 40% as wide; a device
			// with no battery information reports -1, which gives an empty bar.
			bv.x = Mathf.Max(SystemInfo.batteryLevel, 0);
			batterieRect.transform.localScale = bv;
				
			// The icon is visible only while the device reports Charging and is otherwise fully
			// transparent.
			colCharge.a = SystemInfo.batteryStatus  == BatteryStatus.Charging?1:0;
			batterieCharging.color = colCharge;
			
      			t = 0;
			
		}
	}
	Color colCharge = Color.white;
}
