using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class Loader : MonoBehaviour
{
	public Image panel;
	public TextAsset tipsText;
	public Text tipText;
	public Image backgroundImage;
	public Slider progressBar;
	public Image logo;



	private void Start ()
	{
		//orientation setup
		string P = "Prefs_";
		int ot = PlayerPrefs.GetInt(P+"orientation",0); //0 = portrait 1 = landscape left 2 = landscape right

		ScreenOrientation[] sOt;
		sOt = new ScreenOrientation[]{ScreenOrientation.Portrait, ScreenOrientation.LandscapeLeft, ScreenOrientation.LandscapeRight};
		if(Screen.orientation != sOt[ot])
			Screen.orientation = sOt[ot];

		StartCoroutine(LoadMain());
	}



	IEnumerator LoadMain()
	{
		//wait for first frame 
		yield return 0;

		yield return new WaitForSeconds(1);

		Color col = Color.white;
		Color colb = Color.grey;

		for(int x=0; x <= 10; x++)
		{
			col = Color.Lerp(col, colb, x/20f);
			panel.color = col;

			yield return new WaitForSeconds(0.02f);
		}

		//wait until the assets are loaded before loading the first scene
		while(!AssetsLoader.done)
		{
			yield return 0;
		}

		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("Main");
		asyncLoad.allowSceneActivation = false;

		// wait until the scene is mostly loaded
		float prog = 0;
		while (prog < 0.7f) 
		{
			prog = asyncLoad.progress;

			yield return 0;
		}

		yield return new WaitForSeconds(2f);
		asyncLoad.allowSceneActivation = true;

		yield return 0;
	}
}
