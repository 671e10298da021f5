using UnityEngine;
using System.Collections.Generic;

public class Inputs : MonoBehaviour
{
	public class Touch
	{
		public enum Type {finger, stylus}
		public Vector3 Position;
		public float Pressure; 
		public Type type;
	}



	AndroidJavaObject activityContext;
	AndroidJavaObject MainActivity;
	public static Touch[] Touches = null;



	public static bool penSupported; 
	public static bool penDetached;
	bool firstGet;

	float[] touch_pressure;
	string[] touch_type;

	public List<myToggle> mytoggles = new List<myToggle>();

	public static Vector3 positon; //this one does positon as well as indexed touch positions
	public static Vector3 oldPositon; //previous positon (only updates when input/touch exists)
	public static bool down; // for first jdown
	public static bool up; // for up changes also for last touches removed
	public static bool hold; //consistant every frame when touches exist
	public static bool previewUp; //only true if index0 touch is pulled up
	public static float pressure;

	public static float lastTapTime;
	public static bool isOverUI;
	public static bool wasOverUi;



	private void Start ()
	{
		if(Application.platform == RuntimePlatform.Android)
		{
			using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
				activityContext = jc.GetStatic<AndroidJavaObject>("currentActivity");

			using (AndroidJavaClass jc1 = new AndroidJavaClass ("com.cylemex.spenplugin.MainActivity"))
			{
				if (jc1 != null)
					MainActivity = jc1.CallStatic<AndroidJavaObject>("instance");
			}
		}

		Touches = new Touch[20];
		//entries exist without the pen plugin too, whose instance may be null
		for(int j=0;j<Touches.Length;j++)
			Touches[j] = new Touch();

		for(int j=0;j<mytoggles.Count;j++)
		{
			mytoggles[j].Onchange.Invoke(mytoggles[j].isOn);
		}
	}



	void GetTouchInput()
	{
		if(MainActivity == null)
			return;

		touch_pressure = MainActivity.Get <float []> ("touch_pressure");
		touch_type = MainActivity.Get <string[]> ("touch_type");
		if(!firstGet )
		{
			penSupported = MainActivity.Get<bool> ("penSupported");
			penDetached = MainActivity.Get<bool> ("Detached");
			firstGet = true;
		}

		if(Input.touchCount > 0)
			for(int i=0; i < Input.touchCount; i++)
			{
				if(Touches[i] == null)
					Touches[i] = new Touch();

				Touches[i].Position = Input.GetTouch(i).position;
				Touches[i].Pressure = touch_pressure[i];
				Touches[i].type = touch_type[i] == "finger" ? Touch.Type.finger : Touch.Type.stylus;
			}
	}



	//set global input property
	void Update()
	{
		bool checkPlatfrom = false;
		if(Application.platform == RuntimePlatform.Android)
			checkPlatfrom = true;

		down = false;
		up = false;
		previewUp = false;

		if(checkPlatfrom)
		{
			//get S pen input
			GetTouchInput();

			//set positon
			oldPositon = positon;
			if(Input.touchCount > 0)
			{
				int ind = Input.touchCount - 1;
				positon = Input.GetTouch(ind).position;
				down = Input.GetTouch(ind).phase == TouchPhase.Began;
				up = Input.GetTouch(ind).phase == TouchPhase.Ended;
				pressure = Touches[ind].Pressure;
				hold = true;
				previewUp = Input.GetTouch(0).phase == TouchPhase.Ended;
			}
			else
			{
				hold = false;
			}
		}
	}



	//needs late update to update UI code first
	private void LateUpdate()
	{
		//tap timer
		if(lastTapTime < 5)
			lastTapTime += Time.deltaTime;

		if(Input.GetMouseButtonDown(0))
			lastTapTime = 0;

		//is over UI stuff
		isOverUI = Input.touchCount > 0 &&
					UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);


		//overUI tracKEr
		if(Input.GetMouseButtonDown(0))
		{
			wasOverUi = isOverUI;
		}

		if(!Input.GetMouseButton(0))
		{
			wasOverUi = false;
		}
	}
}
