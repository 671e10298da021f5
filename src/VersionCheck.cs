/*
 * Fetches the latest published version string from a server, compares it with Application.version,
 * and shows either the update panel or the no-update panel. Automatic checks run from Start only
 * when the time stored under "versionNextCheck" in PlayerPrefs has passed. Declining the update or
 * opening the store pushes that time five hours ahead. Manual checks from checkForUpdate show the
 * waiting screen and report a failed fetch in a message box.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using System.Collections;

public class VersionCheck : MonoBehaviour
{

	public GameObject waitingScreen;

	public GameObject updatePanel;

	public GameObject noupdatePanel;

	public Text versTextCurrent;
	public Text versTextLast;

	public Text versTextCurrent2;

	void Start()
	{
		// getVersion yields before doing any work, so updatePanel is hidden here before the
		// coroutine could show it.
		if (checkTime()) StartCoroutine(getVersion());

		updatePanel.SetActive(false);
	}

	public void checkForUpdate()
	{
		waitingScreen.gameObject.SetActive(true);
		StartCoroutine(getVersion(true));
	}

	public void hideNoUpdate()
	{
		noupdatePanel.SetActive(false);
	}

	IEnumerator getVersion(bool manualCheck = false)
	{
		yield return 0;

		bool newVersion = true;

		string website = "https://cylemex.net";
		string url = website + "/actions.php?action=getsculptplusversion";
		WWW www = new WWW(url);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
			yield return null;

		string lastversion = webData.GET(www.text, "version");
		www.Dispose();
		string thisv = Application.version;
		// webData.GET returns "null" when the "version" line is missing, so a missing line and an
		// empty value both count as a failed check.
		if (lastversion != string.Empty && lastversion != "null")
		{
			// When both strings parse as System.Version they compare field by field, so "1.10" is
			// newer than "1.9". Otherwise the raw strings are compared with string.CompareTo.
			newVersion = Version.TryParse(lastversion, out Version last) && Version.TryParse(thisv, out Version current) ? last > current : lastversion.CompareTo(thisv) > 0;
		}
		else
		{
			if (manualCheck)
			{
				waitingScreen.SetActive(false);
				new Message("Failed to check for updates", "Please make sure that you are connected to the internet and try again, or visit Sculpt+ on Google Play.", Message.type.ok, "Ok", string.Empty, Message.icon.error);
				yield break;
			}

			yield break;
		}

		if (newVersion)
		{
			// Automatic checks wait until the primary button or touch is released before the panel
			// appears.
			if (!manualCheck) while (Input.GetMouseButton(0)) yield return 0;
			versTextCurrent.text = thisv;
			versTextLast.text = lastversion;
			waitingScreen.SetActive(false);
			updatePanel.SetActive(true);
		}
		else
		{
			versTextCurrent2.text = thisv;
			waitingScreen.SetActive(false);

			if (manualCheck) noupdatePanel.SetActive(true);
		}

		Debug.Log("done version check. " + (newVersion ? "1" : "0"));
		Debug.Log(System.DateTime.Now.ToString());
		yield return null;
	}

	public void notNow()
	{
		updatePanel.SetActive(false);

		//check 5 hours from now
		DateTime next = System.DateTime.Now.AddHours(5);
		PlayerPrefs.SetString("versionNextCheck", next.ToString());
	}

	bool checkTime()
	{
		// With no stored key the default is the current time, so Parse still gets a valid string.
		// Values are written and read with DateTime.ToString and Parse in the current culture.
		string storedNext = PlayerPrefs.GetString("versionNextCheck", DateTime.Now.ToString());
		DateTime next = System.DateTime.Parse(storedNext);
		// On first run there is no key, so a time five hours ahead is stored and true is returned.
		// Later runs return true only after the stored time has passed, and this method does not
		// move that time forward.
		if (!PlayerPrefs.HasKey("versionNextCheck") || DateTime.Now > next)
		{
			if (!PlayerPrefs.HasKey("versionNextCheck"))
			{
				DateTime _next = System.DateTime.Now.AddHours(5);
				PlayerPrefs.SetString("versionNextCheck", _next.ToString());
			}

			return true;
		}

		return false;
	}

	public void UpdateApp()
	{
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.Cylemex.SculptPlus");

		DateTime next = System.DateTime.Now.AddHours(5);
		PlayerPrefs.SetString("versionNextCheck", next.ToString());

		updatePanel.SetActive(false);
	}
}
