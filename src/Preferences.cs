/*
 * Keeps user settings in PlayerPrefs and copies them into UI controls, into static fields that
 * other scripts can read, into the screen orientation and into the background image. Start counts
 * the launch, loads everything once, may log in with saved account details and hooks up the
 * orientation warning. showPrefs reloads the stored values before opening the menu. applyPrefs
 * writes the controls back and reloads, while cancel or Escape reloads without writing and so
 * drops any edits. Folder and image pickers change only the static paths until applyPrefs stores
 * them, but the ads choice is saved and sent to analytics at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;

public class Preferences : MonoBehaviour {
	/// <summary>
	/// Set in Start to this component, so it stays null until this object's Start has run.
	/// </summary>
	public static Preferences dis;

	public GameObject hideUiBtn;

		
	string suffix;
	/// <summary>
	/// Number of launches including the current one, read from PlayerPrefs and written back in
	/// Start.
	/// </summary>
	public static int openTime;

	public GameObject customBackPanel;

	public static bool fetchedRemoteSettings = false;

	public IAPmanager IAPmanager;
	public GameObject spenSupported;
	public GameObject PrefsMenu;
	public GameObject disableAdsBtn;

	public static int AdsState;
	public static int adLimitMin=3;
	public static int adLimitMax=6;

	public RawImage backgroundImage;
	public Dropdown orientation;
	public Dropdown background;
	public Sprite backgroundGrad;
	public GameObject brushTracksHolder;

	public static bool showRecentProjectsAtStart;
	public static bool renderWatermark;
	public static bool startWithEmptyScene;
	public myToggle showRecent;
	public Toggle stayLoggedIn;
	public myToggle RenderWatermarkTog;
	public myToggle startWithEmptySceneTog;
	public myToggle stylusOnlyModeTog;
	public GetColorPicker backgroundColorPicker;
	public GetColorPicker brushColorPicker;



	public static string rendersPath;
	public static string backgroundPath;
	public static string matcapsPath;
	public static string alphasPath;
	public Text rendersPathText;
	public Text backgroundPathText;
	public Text matcapsPathText;
	public Text alphasPathText;
	public static bool stylusOnlyMode;

	public user user;
	public Texture2D[] backgrounds;

	/// <summary>
	/// Reused for every custom background load, so a new texture is created only the first time.
	/// </summary>
	Texture2D backgroundTex;
	bool dontDisplay;
	public Dropdown adsDrop;



	void Start () {
		dis=GetComponent<Preferences>();
		background.onValueChanged.AddListener(delegate{
			customBackPanel.SetActive(background.value==3);
		});
		// On the first launch this reads the default 0 and stores 1.
		openTime=PlayerPrefs.GetInt("openTime",0)+1;
		PlayerPrefs.SetInt("openTime",openTime);//used for random displays
		// Must be set before LoadApplyPrefs; while it is null the joined keys lose their "Prefs_"
		// prefix and read different entries.
		suffix="Prefs_";
		LoadApplyPrefs(true);

		//stay logged in: "name\npassword\ntrue", kept by user at login
		string[] account=PlayerPrefs.GetString("user",string.Empty).Split('\n');
		// Automatic login runs only when the entry has exactly three lines and the last one is
		// "true".
		if(account.Length==3&&account[2]=="true"){
			user.username_loginfield.text=account[0];
			user.password_loginfield.text=account[1];
			stayLoggedIn.isOn=true;
			StartCoroutine(log());
		}

		// The handler only records that remote settings arrived; nothing here reads them.
		RemoteSettings.Updated+=RemoteSettingsUpdated;

		// Picking either landscape entry on a device that IsTablet rejects opens a confirmation,
		// and one of its callbacks sets the dropdown back to 0 (portrait). The choice takes effect
		// only through applyPrefs.
		orientation.onValueChanged.AddListener(delegate{
			if(orientation.value>0){
				if(!IsTablet()){
					new Message(
						"Change orientation","landscape mode is meant for devices with big screens, are you sure you want to change to landscape mode?",
						Message.type.yes_no,"Yes","No",Message.icon.confirm,null,
						delegate{
							orientation.value=0;

						},"cancel",null);
				}
			}
		});
	}
	void Update(){
		// Escape runs cancel whenever the file browser is closed, even if the menu is already
		// hidden, so it also reloads the stored settings.
		if(Input.GetKeyDown(KeyCode.Escape)&&!FileManager.isON){
			cancel();
		}
	}


	/// <summary>
	/// A device counts as a tablet when its longer side is at least 800 pixels and its physical
	/// diagonal, worked out from pixels and Screen.dpi, is at least 6.5 inches. For example,
	/// 1600x2560 at 320 dpi gives 5 by 8 inches, a diagonal of about 9.4, so the result is true.
	/// 1080x1920 at 400 dpi gives about 5.5, so the result is false.
	/// </summary>
	public static bool IsTablet(){

		float resolution=(Screen.width>Screen.height ? Screen.width : Screen.height);
		if(resolution<800)
			return false;
		float actualDiag=(Screen.width/Screen.dpi)*(Screen.width/Screen.dpi);
		actualDiag+=(Screen.height/Screen.dpi)*(Screen.height/Screen.dpi);
		actualDiag=Mathf.Sqrt(actualDiag);
		if(actualDiag >= (6.5f)){
			return true;
		}
		return false;
	}
	void RemoteSettingsUpdated(){
		fetchedRemoteSettings=true;
		Debug.Log("RemoteSettingsUpdated");
	}

	/// <summary>
	/// Reloads the stored values first, so the menu shows what is saved rather than edits left over
	/// from an earlier visit that wasn't applied.
	/// </summary>
	public void showPrefs(){

		LoadApplyPrefs(false);

		spenSupported.SetActive(Inputs.penSupported);
		customBackPanel.SetActive(background.value==3);
		PrefsMenu.SetActive(true);
	}

	/// <summary>
	/// Some keys carry the "Prefs_" prefix and some don't; LoadApplyPrefs reads each one with the
	/// same key, so the two methods must change together.
	/// </summary>
	public void applyPrefs(){
		PlayerPrefs.SetInt(suffix+"background",background.value);
		PlayerPrefs.SetInt(suffix+"orientation",orientation.value);
		PlayerPrefs.SetInt(suffix+"showRecentProjectsAtStart",showRecent.isOn?1:0);
		PlayerPrefs.SetInt("RenderWatermark",RenderWatermarkTog.isOn?1:0);
		PlayerPrefs.SetInt("startWithEmptyScene",startWithEmptySceneTog.isOn?1:0);
		PlayerPrefs.SetString("backgroundColor",colorToString(backgroundColorPicker.Color));
		PlayerPrefs.SetString("brushColor",colorToString(brushColorPicker.Color));
		PlayerPrefs.SetString("rendersPath",rendersPath);
		PlayerPrefs.SetString("backgroundPath",backgroundPath);
		PlayerPrefs.SetString("matcapsPath",matcapsPath);
		PlayerPrefs.SetString("alphasPath",alphasPath);
		PlayerPrefs.SetInt("stylusOnlyMode",stylusOnlyModeTog.isOn?1:0);
		a_d.showAnAd();

		// Reading back what was just written brings the static fields, orientation, background and
		// brush colors up to date before the menu closes.
		LoadApplyPrefs(false);
		hidePrefs();
	}
	/// <summary>
	/// Writes each channel as three zero-padded digits, so (40,40,40,255) becomes "040040040255",
	/// always 12 characters long.
	/// </summary>
	string colorToString(Color32 col){

		string colString= col.r.ToString("000")+col.g.ToString("000")+col.b.ToString("000")+col.a.ToString("000");
		return colString;
	}
	/// <summary>
	/// Reverses colorToString by parsing four 3-character slices. A stored string shorter than 12
	/// characters, or one holding non-digits, makes Substring or byte.Parse throw.
	/// </summary>
	Color32 stringToColor(string color){
		Color32 col=Color.white;
		col.r=byte.Parse(color.Substring(0,3));
		col.g=byte.Parse(color.Substring(3,3));
		col.b=byte.Parse(color.Substring(6,3));
		col.a=byte.Parse(color.Substring(9,3));
		return col;
	}
	/// <summary>
	/// Reads every setting from PlayerPrefs, using its default when it is absent, and pushes it
	/// into the controls, the static fields and the scene. It is called at start, when the menu
	/// opens, after applying and on cancel.
	/// </summary>
	public void LoadApplyPrefs(bool once =false){
		//orientation
		orientation.value=PlayerPrefs.GetInt(suffix+"orientation",0);
		// The dropdown index maps onto this array: 0 portrait, 1 landscape left, 2 landscape
		// right. Screen.orientation is assigned only when it differs.
		ScreenOrientation[] ornt={ScreenOrientation.Portrait,ScreenOrientation.LandscapeLeft,ScreenOrientation.LandscapeRight};
		if(Screen.orientation!=ornt[orientation.value]){
			
			Screen.orientation=ornt[orientation.value];
		}

		//background
		backgroundPath=PlayerPrefs.GetString("backgroundPath",string.Empty);
		backgroundPathText.text=backgroundPath;
		// Background choices: 0 and 1 pick from backgrounds, 2 (the default) shows no texture and
		// 3 loads the user's image file. Any other index leaves the current texture as it is.
		background.value=PlayerPrefs.GetInt(suffix+"background",2);
		if(background.value==2){
			backgroundImage.texture=null;
		}else if (background.value<2){
			backgroundImage.texture = backgrounds[background.value];
		}else if(background.value==3){
			// A missing file, a different extension, or bytes that LoadImage cannot decode all end
			// with no texture shown.
			if(File.Exists(backgroundPath) && (backgroundPath.EndsWith(".png")||backgroundPath.EndsWith(".jpg")||backgroundPath.EndsWith(".jpeg"))){
				if(backgroundTex==null)
					backgroundTex=new Texture2D(2,2);
				byte[] fileData=File.ReadAllBytes(backgroundPath);
				if(backgroundTex.LoadImage(fileData))
					backgroundImage.texture=backgroundTex;
				else
					backgroundImage.texture=null;

			}else{
				backgroundImage.texture=null;
			}
		}


		//backgroundColor
		string bc="040040040255";
		backgroundColorPicker.Color=stringToColor(PlayerPrefs.GetString("backgroundColor",bc));
		// The stored background color tints the background image as well as setting the picker.
		backgroundImage.color=backgroundColorPicker.Color;
		if(backgroundColorPicker.colorSource)
			backgroundColorPicker.updateColor();
		
		//brushColor
		string brcol="200200200255";
		brushColorPicker.Color=stringToColor(PlayerPrefs.GetString("brushColor",brcol));
		// Every child of brushTracksHolder except the last gets the brush color, and each of those
		// children must carry a Shape.
		for(int i=0;i<brushTracksHolder.transform.childCount-1;i++){
			brushTracksHolder.transform.GetChild(i).GetComponent<Shape>().color=brushColorPicker.Color;
		}
		if(brushColorPicker.colorSource)
			brushColorPicker.colorSource.image.color=brushColorPicker.Color;

		//showRecent
		showRecent.set(PlayerPrefs.GetInt(suffix+"showRecentProjectsAtStart",1)==1,false);
		showRecentProjectsAtStart=showRecent.isOn;

		startWithEmptySceneTog.set(PlayerPrefs.GetInt("startWithEmptyScene",0)==1,false);
		startWithEmptyScene=startWithEmptySceneTog.isOn;
		
		//Ads
		renderWatermark=PlayerPrefs.GetInt("RenderWatermark",1)==1;
		RenderWatermarkTog.set(renderWatermark,false);
		AdsState=PlayerPrefs.GetInt("AdsState",0); //0--> keep ads      //1-->reduce ads         //2-->disable ads

		// dontDisplay is true only while the dropdown is being set from storage.
		dontDisplay=true;
		adsDrop.value=AdsState;
		dontDisplay=false;


		//Paths
		string path=FileManager.getDefaultPath();
		rendersPath=PlayerPrefs.GetString("rendersPath",path+"Renders"+FileManager.splitChar);
		rendersPathText.text=rendersPath;
		matcapsPath=PlayerPrefs.GetString("matcapsPath",path+"Matcaps"+FileManager.splitChar);
		matcapsPathText.text=matcapsPath;
		alphasPath=PlayerPrefs.GetString("alphasPath",path+"Alphas"+FileManager.splitChar);
		alphasPathText.text=alphasPath;
		stylusOnlyMode=PlayerPrefs.GetInt("stylusOnlyMode",0)==1;
		stylusOnlyModeTog.set(stylusOnlyMode,false);
	}
	/// <summary>
	/// An empty result from the picker keeps the previous folder. The new path is stored only by
	/// applyPrefs, and cancel rereads the stored one; the matcaps and alphas setters below follow
	/// the same flow.
	/// </summary>
	public void setRendersPath(){
		FileManager.instance.getPath("Set Renders folder",(string p)=>{
			if(p!=string.Empty){
				rendersPath=p;
				rendersPathText.text=rendersPath;
			}
		},rendersPath,true,"*",false,false,"Save",string.Empty);
	}
	/// <summary>
	/// Same flow for a single file limited to .png, .jpeg and .jpg. It shows up only after
	/// applyPrefs reloads with the background dropdown on 3.
	/// </summary>
	public void setBackgroundPath(){
		FileManager.instance.getPath("Select a Background image",(string p)=>{
			if(p!=string.Empty){
				backgroundPath=p;
				backgroundPathText.text=backgroundPath;
			}
		},backgroundPath,false,".png,.jpeg,.jpg",false,false,"Save",string.Empty);
	}
	public void setMatcapsPath(){
		FileManager.instance.getPath("Set where to load Matcaps from",(string p)=>{
			if(p!=string.Empty){
				matcapsPath=p;
				matcapsPathText.text=matcapsPath;
			}
		},matcapsPath,true,"*",false,false,"Save",string.Empty);
	}
	public void setAlphasPath(){
		FileManager.instance.getPath("Set where to load Alphas from",(string p)=>{
			if(p!=string.Empty){
				alphasPath=p;
				alphasPathText.text=alphasPath;
			}
		},alphasPath,true,"*",false,false,"Save",string.Empty);
	}

	/// <summary>
	/// Waits 0.2 seconds after Start before calling Login with the restored fields.
	/// </summary>
	IEnumerator log(){
		yield return new WaitForSeconds(.2f);
		user.Login(false);

	}

	public void cancel(){
		LoadApplyPrefs();
		hidePrefs();
	}
	void hidePrefs(){
		PrefsMenu.SetActive(false);
	}

	/// <summary>
	/// Only dropdown values 0 and 1 are handled here; any other value does nothing.
	/// </summary>
	public void Ads(){
		if(adsDrop.value==0){
				keepAds();
		}else if(adsDrop.value==1){
				reduceAds();
				
		}
	}

	/// <summary>
	/// Each ads setter stores the state and calls PlayerPrefs.Save straight away, unlike
	/// applyPrefs; keepAds also resets the dropdown to 0.
	/// </summary>
	void keepAds(){
		AdsState=0;
		adsDrop.value =0;
		PlayerPrefs.SetInt("AdsState",AdsState);
		PlayerPrefs.Save();
		registerAdsState();
	}
	void reduceAds(){
		AdsState=1;
		PlayerPrefs.SetInt("AdsState",AdsState);
		PlayerPrefs.Save();
		registerAdsState();
	}	
	void disableAds(){
		AdsState=2;
		PlayerPrefs.SetInt("AdsState",AdsState);
		PlayerPrefs.Save();
		registerAdsState();
	}

	/// <summary>
	/// AdsState indexes this array, so it must stay between 0 and 2.
	/// </summary>
	void registerAdsState(){
		string[] states={"Enabled","Reduced","Disabled"};
		UnityEngine.Analytics.Analytics.CustomEvent("Ads",new Dictionary<string, object>{{"State",states[AdsState]}});
	}
}
