/*
 * Handles sign-up, login, logout, email resend and password change against a web API, and keeps
 * the related UI panels in step. Each public action validates its input fields, shows the waiting
 * screen, builds an actions.php URL and passes it to sendData. sendData starts the sendData_
 * coroutine, which checks connectivity through webData, optionally fetches a random key and
 * encrypts the query, then sends the request. It handles the reply by numeric id: 1 for sign-up, 2
 * for login, 4 for email resend and 5 for password change. currentUser holds the session state
 * that webData reads when encrypting.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class user : MonoBehaviour
{

	/// <summary>
	/// Supplies the base address, connectivity check, random-key fetch, query encryption and
	/// "name:value" response parsing used below.
	/// </summary>
	public webData webData;
	public string username;
	public string newUsername;
	public string password;

	[Space(10)]
	public bool signeUp;
	[Space(10)]
	public bool login;
	[Space(10)]
	public bool changeUsername;

	/// <summary>
	/// connected is set true only by a login response of "true". password holds the password typed
	/// at login and is used by webData as an encryption key. rand_key is filled in by
	/// webData.getRandKey.
	/// </summary>
	[System.Serializable]
	public struct info
	{
		public string userId;
		public string username;
		public string password;
		public string key;
		public string rand_key;
		public bool connected;
	}

	public info currentUser;

	//signup - login
	public GameObject loginsigneupPanel;
	public InputField username_signupfield;
	public InputField email_signupfield;
	public InputField username_loginfield;
	public InputField password_loginfield;
	/// <summary>
	/// Entries 0 and 1 are the two tab images that loginOrsignup highlights and dims.
	/// </summary>
	public Image[] signuploginImgs;
	public Toggle stayLoggedIn;

	//waitscreen
	public GameObject waitingscrren;

	//account
	public GameObject AccountPanel;
	public Text username_a;
	public GameObject editPasswordPanel;
	public InputField password_ep;
	public InputField newpassword_ep;
	public InputField repassword_ep;

	public GameObject signuploginBtn;
	public Text logState;

	/// <summary>
	/// index 0 or 1 picks a tab: the chosen image is brightened and the other dimmed. When the user
	/// is already connected, the account panel opens instead.
	/// </summary>
	public void loginOrsignup(int index)
	{
		if (!currentUser.connected)
		{
			signuploginImgs[index].color = new Color32(40, 40, 40, 255);
			signuploginImgs[index == 0 ? 1 : 0].color = new Color32(13, 13, 13, 255);

			// Panel children are offset by one from the tab index. Tab 0 shows child 1 and hides
			// child 2, tab 1 shows child 2 and hides child 1, and child 0 is left as it is.
			index++;

			//deactivete
			loginsigneupPanel.transform.GetChild(index == 1 ? 2 : 1).gameObject.SetActive(false);

			//active
			loginsigneupPanel.transform.GetChild(index).gameObject.SetActive(true);

			loginsigneupPanel.SetActive(true);
		}
		else
		{
			Account(true);
		}
	}

	public void logout()
	{
		// Keeps the same three-line layout that login stores (username, password, flag), with an
		// empty password line and "false".
		PlayerPrefs.SetString("user", currentUser.username + "\n\nfalse");

		currentUser.username = string.Empty;
		currentUser.password = string.Empty;
		currentUser.connected = false;
		// With s true this call activates the login panel, which is hidden again two lines below.
		// The call is needed for its button label and status text updates.
		setCUrrentUserInPrefs(false, true);

		Account(false);
		loginsigneupPanel.SetActive(false);
	}

	/// <summary>
	/// Checks run in order and the first failure shows a popup and returns. No password is
	/// collected here; the success message tells the user that one arrives by email.
	/// </summary>
	public void signup()
	{
		string username = username_signupfield.text;
		string email = email_signupfield.text;

		if (username == string.Empty)
		{
			popMessage.show("Please enter a username.");
			return;
		}
		// checkField returns an empty string only when every character is a letter, a digit or an
		// underscore.
		if (checkField(username) != string.Empty)
		{
			popMessage.show("Only \"A-Z a-z 0-9 _\" Characters are allowed in the username.");
			return;
		}
		if (email == string.Empty)
		{
			popMessage.show("Please enter an Email adress.");
			return;
		}
		if (!TestEmail.IsEmail(email))
		{
			popMessage.show("Please enter a valide email.");
			return;
		}

		// The waiting screen stays up until sendData_ hides it on one of its exit paths.
		waitingScreen(true);

		newUser(username, email);
	}

	public void resendEmail()
	{
		string email = email_signupfield.text;

		if (email == string.Empty)
		{
			popMessage.show("Please enter your Email Adress that you have Signed up with.");
			return;
		}
		if (!TestEmail.IsEmail(email))
		{
			popMessage.show("Please enter a valide email.");
			return;
		}

		waitingScreen(true);

		string url = webData.website + "/actions.php?action=resendemail&email=" + email;
		// Sent with enc false, so no random key is fetched and the URL is requested exactly as
		// built.
		sendData(url, 4, false);
	}

	public void Login(bool showWaitScreen)
	{
		string username = username_loginfield.text;
		string password = password_loginfield.text;

		if (username == string.Empty)
		{
			popMessage.show("Please enter your username.");
			return;
		}
		if (checkField(username) != string.Empty)
		{
			popMessage.show("Only \"A-Z a-z 0-9 _\" Characters are allowed in the username.");
			return;
		}
		if (password == string.Empty)
		{
			popMessage.show("Please enter your Password.");
			return;
		}

		// Stored before the request because webData.getRandKey and encData read the username and
		// password from currentUser.
		currentUser.username = username;
		currentUser.password = password;

		// Saved as 1 or 0 before the server answers, so it is kept even if the login then fails.
		PlayerPrefs.SetInt("stayLoggedIn", stayLoggedIn.isOn ? 1 : 0);

		if (showWaitScreen) waitingScreen(true);
		// showWaitScreen is forwarded as showPopup, so passing false also suppresses the login
		// result popups and leaves the login panel open or closed as it was.
		Login_(username, password, showWaitScreen);
	}

	/// <summary>
	/// Moving the screen to the last sibling draws it above the other children of its parent.
	/// background false leaves the screen active but disables its Image.
	/// </summary>
	public void waitingScreen(bool show, bool background = true)
	{
		waitingscrren.transform.SetAsLastSibling();
		waitingscrren.GetComponent<Image>().enabled = background;
		waitingscrren.SetActive(show);
	}

	/// <summary>
	/// Returns " " if the text contains any space, otherwise the first disallowed character,
	/// otherwise an empty string. For example, "ab-c" returns "-" and "a b" returns " ". An empty
	/// input returns empty, so callers check for emptiness first.
	/// </summary>
	private string checkField(string str)
	{
		string str_ = str.Replace(" ", string.Empty);
		if (str_ != str) return " ";

		List<char> all = new List<char>("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789".ToCharArray());
		char[] toCheck = str_.ToCharArray();
		for (int i = 0; i < toCheck.Length; i++)
		{
			if (!all.Contains(toCheck[i]))
			{
				return toCheck[i].ToString();
			}
		}
		return string.Empty;
	}

	public void cancelLoginSigneUp()
	{
		loginsigneupPanel.SetActive(false);
	}

	public void Account(bool show)
	{
		username_a.text = currentUser.username;

		AccountPanel.SetActive(show);
	}

	public void editPassword(bool show)
	{
		// The fields are cleared both when the panel opens and when it closes.
		password_ep.text = string.Empty;
		newpassword_ep.text = string.Empty;
		repassword_ep.text = string.Empty;

		editPasswordPanel.SetActive(show);
	}

	public void saveAccountPassword()
	{
		string password = password_ep.text;
		string newpassword = newpassword_ep.text;
		string repassword = repassword_ep.text;

		if (password == string.Empty)
		{
			popMessage.show("Please enter your current Password.", popMessage.type.alert);
			return;
		}
		// The typed current password is compared locally against the one held since login, without
		// asking the server.
		if (password != currentUser.password)
		{
			popMessage.show("The password you entered is wrong.", popMessage.type.error);
			return;
		}
		if (newpassword != string.Empty && repassword == string.Empty)
		{
			popMessage.show("Please re-type your new password.", popMessage.type.alert);
			return;
		}
		if (newpassword == string.Empty && repassword != string.Empty)
		{
			popMessage.show("Please enter your new password.", popMessage.type.alert);
			return;
		}
		if (newpassword != string.Empty && repassword != string.Empty && newpassword != repassword)
		{
			popMessage.show("The passwords you entered do not Match.", popMessage.type.error);
			return;
		}
		// Also reached when both new-password fields are empty, which fails here because a length
		// of 0 is below 8.
		if (newpassword.Length < 8)
		{
			popMessage.show("Your password has to be at least 8 characters long.", popMessage.type.error);
			return;
		}
		if (!passwordCheck(newpassword))
		{
			popMessage.show("A-Z a-z 0-9 and special characters like ~!@#$%^&*_-+= ...", popMessage.type.error);
			popMessage.show("Your password has to contain a combination of", popMessage.type.error);
			return;
		}
		if (password == newpassword)
		{
			popMessage.show("Please enter a different password than your current one.", popMessage.type.error);
			return;
		}

		waitingScreen(true);

		// Sent with enc defaulting to true, so this query, including both passwords, is encrypted
		// by webData.encData before it is requested.
		string url = webData.website + "/actions.php?action=changepassword&username=" + currentUser.username + "&password=" + currentUser.password + "&newpassword=" + newpassword;
		sendData(url, 5);
	}

	/// <summary>
	/// Rejects any space or any character outside the list, and requires at least three distinct
	/// characters. For example, "aaaaaaaa" has one distinct character and fails, while "aaaaaabc"
	/// passes.
	/// </summary>
	bool passwordCheck(string str)
	{
		string str_ = str.Replace(" ", string.Empty);
		if (str_ != str) return false;


		List<char> all = new List<char>("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ_0123456789(~!@#$%^&*_-+=`|\\(){}[]:;\"'<>,.?/".ToCharArray());
		List<char> found = new List<char>();
		char[] toCheck = str_.ToCharArray();
		for (int i = 0; i < toCheck.Length; i++)
		{
			if (!all.Contains(toCheck[i])) return false;

			if (!found.Contains(toCheck[i])) found.Add(toCheck[i]);
		}

		if (found.Count < 3) return false;

		return true;
	}

	public void newUser(string username, string email)
	{
		string url = webData.website + "/actions.php?action=newuser&username=" + username + "&email=" + email;
		// enc is false, so sign-up works without any stored password in currentUser.
		sendData(url, 1, false);
	}

	public void Login_(string username, string password, bool showPopup)
	{
		string url = webData.website + "/actions.php?action=login&username=" + username + "&password=" + password;
		// enc is true, so getRandKey runs using the username and password that Login placed in
		// currentUser.
		sendData(url, 2, true, showPopup);
	}

	public void changeUserName(string newUserName, string username, string password)
	{
		string url = webData.website + "/actions.php?action=renameuser&username=" + username + "&password=" + password + "&newusername=" + newUserName;
		sendData(url, 3);
	}

	void sendData(string url, int id, bool enc = true, bool showPopup = true)
	{
		// Callers return at once, and all results arrive later through popups, messages and panel
		// changes made by the coroutine.
		StartCoroutine(sendData_(url, id, enc, showPopup));
	}

	IEnumerator sendData_(string url, int id, bool enc = true, bool showPopup = true)
	{
		// Steps webData's coroutine manually and yields one frame per step, so its inner waits
		// pace this coroutine. Its flags are read only after it finishes.
		IEnumerator conn = webData.checkConnection();
		while (conn.MoveNext()) yield return 0;
		// On a timeout conn keeps its previous value, so timeOut is checked first. On a plain
		// failure checkConnection has already shown a popup and hidden the waiting screen.
		if (webData.timeOut)
		{
			if (showPopup) popMessage.show("connection-timeout", popMessage.type.alert);
			waitingScreen(false);
			yield break;
		}
		if (!webData.conn)
		{
			waitingScreen(false);
			yield break;
		}

		string data;
		if (enc)
		{
			IEnumerator grk = webData.getRandKey();
			while (grk.MoveNext()) yield return 0;
			// getRandKey decrypts the key with the stored password, so a wrong password surfaces
			// here, which is why login reports it as wrong credentials.
			if (!webData.gotRandKey)
			{
				Debug.Log("failed to get rand_key");
				waitingScreen(false);
				if (id == 2) popMessage.show("Username or Password is Wrong.", popMessage.type.error);
				else if (id == 4) popMessage.show("Failed to resend email, please try again later.", popMessage.type.alert);
				yield break;
			}

			// Replaces the query string with a single encrypted data parameter plus the escaped
			// username.
			data = webData.encData(url, currentUser.key);
		}
		else
		{
			data = url;
		}

		WWW www = new WWW(data);
		while (!www.isDone && string.IsNullOrEmpty(www.error))
			yield return null;

		// Login has three outcomes: "true" connects, "false" means rejected credentials, and any
		// other value, including GET's "null" for a missing line, is treated as a failed attempt.
		if (id == 2)
		{
			if (webData.GET(www.text, "logged_in") == "true")
			{
				currentUser.connected = true;
				currentUser.userId = webData.GET(www.text, "userId");
				currentUser.username = webData.GET(www.text, "username");

				//stay logged in
				if (stayLoggedIn.isOn) PlayerPrefs.SetString("user", currentUser.username + "\n" + currentUser.password + "\ntrue");

				// Shown even when showPopup is false.
				if (webData.GET(www.text, "activated") == "true") popMessage.show("Your account has been activated.", popMessage.type.normal);

				if (showPopup) popMessage.show("You are logged in", popMessage.type.normal);
			}
			else if (webData.GET(www.text, "logged_in") == "false")
			{
				currentUser.connected = false;
				if (showPopup) popMessage.show("Username or Password is wrong.", popMessage.type.error);
			}
			else
			{
				currentUser.connected = false;
				if (showPopup) popMessage.show("could not log in, please try again.", popMessage.type.alert);
			}
			// s defaults to true here, so the login panel closes on success and stays open on
			// failure.
			setCUrrentUserInPrefs(currentUser.connected);

			waitingScreen(false);
		}
		else if (id == 1)
		{
			if (webData.GET(www.text, "signed_up") == "true")
			{
				new Message("You have signed up!", "Please check your Email for your password to login and activate your account.\n\nIt might take some time to recieve the email, if you did not recieve it after a while Tap the \"Resend Email\" Button.", Message.type.ok, "Ok", string.Empty, Message.icon.success);
			}
			else if (webData.GET(www.text, "usernameExist") == "true")
			{
				popMessage.show("This Username already exist please try another one.", popMessage.type.error);
			}
			else if (webData.GET(www.text, "emailExist") == "true")
			{
				popMessage.show("This email is linked to another account.", popMessage.type.error);
			}
			else
			{
				popMessage.show("Could not signe up please try again later.", popMessage.type.alert);
			}
			// Sign-up does not change connected, so this refreshes the UI using the existing login
			// state.
			setCUrrentUserInPrefs(currentUser.connected, showPopup);

			waitingScreen(false);
		}
		else if (id == 4)
		{
			if (webData.GET(www.text, "active") == "true")
			{
				popMessage.show("Your account has already been activated.", popMessage.type.alert);
			}
			else if (webData.GET(www.text, "sent") == "true")
			{
				new Message("Email has been re-sent", "Email with your Password has been sent to you.\nPlease check your email for your password to activate your account.", Message.type.ok, "Ok", string.Empty, Message.icon.success);
			}
			else if (webData.GET(www.text, "sent") == "false")
			{
				popMessage.show("Failed to resend email, please try again later.", popMessage.type.alert);
			}
			else if (webData.GET(www.text, "emailExist") == "false")
			{
				popMessage.show("There is no account with this email.", popMessage.type.error);
			}
			else
			{
				popMessage.show("Failed to resend email, please try again later.", popMessage.type.alert);
			}

			waitingScreen(false);
		}
		else if (id == 5)
		{
			if (webData.GET(www.text, "passwordchanged") == "true")
			{
				popMessage.show("Your password has been succesfully changed.", popMessage.type.normal);

				// Reads the field when the response arrives and must run before
				// editPassword(false), which clears it.
				currentUser.password = newpassword_ep.text;

				//stay logged in
				if (stayLoggedIn.isOn) PlayerPrefs.SetString("user", currentUser.username + "\n" + currentUser.password + "\ntrue");

				editPassword(false);
			}
			else
			{
				popMessage.show("Failed to change your password please try again.", popMessage.type.alert);
			}

			waitingScreen(false);
		}
		// Only paths that created a request reach this; the early exits above return before www
		// exists.
		www.Dispose();
	}

	/// <summary>
	/// Updates only the UI and writes no PlayerPrefs. It sets the button label and status text, and
	/// when s is true shows the login panel if logged out or hides it if logged in.
	/// </summary>
	void setCUrrentUserInPrefs(bool isin, bool s = true)
	{
		signuploginBtn.GetComponentInChildren<Text>().text = isin ? "Account" : "Signup/Login";
		logState.text = isin ? "Logged in as: " + currentUser.username : "Not Logged In";
		if (s)
		{
			loginsigneupPanel.SetActive(!isin);
		}
	}

}
