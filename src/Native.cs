/*
 * Bridges to an Android plugin class: each request sets the plugin's static fields and calls
 * initialize with a mode number (0 share file, 1 file, 2 image, 3 folder, 4 share app). Chosen
 * paths come back through the Selected methods as strings, where "null" means no choice.
 * SelectImage stores the callback that SelectedImage later runs. On other platforms Main stays
 * null, and the try-wrapped requests do nothing.
 */
using UnityEngine;

public class Native : MonoBehaviour
{
	public delegate void imagePath(string path);
	private AndroidJavaObject Main;
	private AndroidJavaObject jo;
	public Vector2 canvasScale;

	public static Native dis = null;
	public static bool debuging;
	public bool debugging_;

	private static imagePath currentImagePath;



	void Start () 
	{
		debuging = debugging_;
		dis = GetComponent<Native>();

		if(Application.platform == RuntimePlatform.Android)
		{
			try
			{
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				Main = new AndroidJavaClass ("com.cylemex.sculptplusnative.Main");
			}
			catch(System.Exception e)
			{
				new Message("error", e.StackTrace, Message.type.ok, "yes", "no", Message.icon.none, null, null, "cancel", null);
			}
		}

		// Screen size divided by the canvas reference resolution: a 1080x1920 screen with a
		// 720x1280 reference gives (1.5, 1.5).
		float w = Screen.width / MyPrefabs.dis.CanvasScaler.referenceResolution.x; 
		float h = Screen.height / MyPrefabs.dis.CanvasScaler.referenceResolution.y; 
		canvasScale = new Vector2(w,h);
	}



	public void SelectFile(string fileExtension = "*")
	{
		try
		{
			Main.SetStatic("flieext", fileExtension);
			Main.SetStatic("fileChooserMessage", "Select a file");
			Main.CallStatic("initialize", jo, 1);
		}
		catch(System.Exception){}
	}
	public void SelectedFile(string path)
	{
		if(path != "null")
		{
			new Message("File selected", "Path: "+path, Message.type.ok, "Ok", "no", Message.icon.none, null, null, "cancel", null);
		}
		else
		{
			new Message("File selected", "Wrong file format", Message.type.ok, "Ok", "no", Message.icon.none, null, null, "cancel", null);
		}
	}



	public void SelectImage(imagePath ip)
	{
		try
		{
			// Only the latest callback is kept; a second request replaces it.
			currentImagePath = ip;
			Main.CallStatic("initialize", jo, 2);
		}
		catch(System.Exception){}
	}
	public void SelectedImage(string path)
	{
		if(path != "null")
		{
			new Message("Image selected", "Path: "+path, Message.type.ok, "Ok", "no", Message.icon.none, null, null, "cancel", null);
			// The callback runs only for a real path.
			currentImagePath(path);
		}
	}



	public void SelectFolder()
	{
		try
		{
			Main.CallStatic("initialize", jo, 3);
		}
		catch(System.Exception){}
	}
	public void SelectedFolder(string path)
	{
		if(path != "null")
		{
			new Message("folder selected", "Path: "+path, Message.type.ok, "Ok", "no", Message.icon.none, null, null, "cancel", null);
		}
	}


	public void shareApp()
	{
		Main.CallStatic("initialize", jo, 4);
	}

	public void shareFile(string filePath, string title, string description)
	{
		Main.SetStatic("filePath", filePath);
		Main.SetStatic("title", title);
		Main.SetStatic("description", description);
		Main.CallStatic("initialize", jo, 0);
	}


	//calls the save screen render to save the screeen render to disk
	public void sendRenderToDev()
	{
		sendRenderToDevNow();
	}



	//temp screenshot save works with this and sends to app after wards
	private void sendRenderToDevNow()
	{
		Cam.dis.deleteTempRend();
		// StartCoroutine returns after saveRender's first yield, so the check below sees whatever
		// file exists at that point.
		StartCoroutine(Cam.dis.saveRender(true, true));
		
		string path = Cam.currentTempRenderPath;
		// The render goes to the plugin only if that file exists and ends in .jpg.
		if(System.IO.File.Exists(path) && path.EndsWith(".jpg"))
		{
			Main.CallStatic("sendRenderToDev",jo, path);
		}
	}
}
