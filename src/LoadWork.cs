/*
 * Toggles a gallery panel that pages through a Reddit listing feed, sixteen posts per request,
 * keeping only posts flaired "Render" whose URL does not end in a slash. Each kept post is
 * appended to parallel lists sharing one index, and a panel cloned from the hidden template child
 * 0 shows it; thumbnails and then full images download one at a time into those panels. In Update,
 * releasing after pulling the content below -100 reloads from scratch, while a drag that ends near
 * the content end fetches the next page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using System;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Linq;

public class LoadWork : MonoBehaviour
{
	RectTransform contentHolderRect;

	bool listen;
	float t;
	float cPos;
	bool listenNew; 

	public GameObject spinner;
	public GameObject contentHolder;
	public Texture tempTex;

	List<string> names = new List<string>();
	List<string> ids = new List<string>();
	List<string> permalinks = new List<string>();
	List<string> urls = new List<string>();
	List<string> thumbs = new List<string>();
	List<string> flairs = new List<string>();
	List<float> scores = new List<float>();
	List<Texture> Textures = new List<Texture>();
	List<GameObject> panels = new List<GameObject>();

	/// <summary>
	/// Index of the first post without a panel yet; each load builds panels from here to the end of
	/// the lists.
	/// </summary>
	int CountIndex;
	bool loading;



	public void show()
	{
		gameObject.SetActive(!gameObject.activeInHierarchy);
		// Deactivating the object stops its coroutines and leaves loading true, so passing it as
		// new_ clears the half-built state.
		if(gameObject.activeInHierarchy)
			StartCoroutine(loadNow(loading)); //a load cut short by hiding starts over
	}



	void Start ()
	{
		contentHolder.transform.GetChild(0).gameObject.SetActive(false);
		contentHolderRect = contentHolder.GetComponent<RectTransform>();
		t = 2;
	}



	void Update()
	{
		//update timer
		if(t < 2f)
			t += Time.deltaTime;

		//timer for blocking work load if user just stopped scrollLooking
		if(t >= 0.2f && listenNew) 
		{
			if(!Input.GetMouseButton(0) && listenNew)
			{
				// Acts only if the content has moved below the position recorded while the drag
				// was far from the end, and then loads only when it sits within 100 of sizeDelta.y
				// - 900 or of 0.
				if(contentHolderRect.anchoredPosition.y < cPos)
					if( diff(contentHolderRect.anchoredPosition.y , contentHolderRect.sizeDelta.y - 900) < 100 
						|| Mathf.Abs(contentHolderRect.anchoredPosition.y) < 100)
						{
							if(!loading)
								loadWork(); //load new day wall paper
						}
					listenNew = false;
			}
			else
			{
				listenNew = false;
			}
		}

		//check when user dragged down and he is not now OR user draged up and he is not dragging now
		if(Input.GetMouseButtonUp(0) && listen)
		{
			if(!loading)
				StartCoroutine(loadNow(true));
			listen = false;
		}

		//while user is dragging , if he just started start to listen to his action for that frame
		if(Input.GetMouseButton(0))
		{
			if(contentHolderRect.anchoredPosition.y < -100)
			{
				listen = true;
			}
			else
			{
				listen = false;
			}

			// Runs every held frame, so t keeps restarting while the drag stays more than 200 from
			// that end; the check above runs 0.2 s after the last such frame, if the button is up
			// by then.
			if(diff(contentHolderRect.anchoredPosition.y , contentHolderRect.sizeDelta.y - 900) > 200) 
			{
				cPos = contentHolderRect.anchoredPosition.y;
				listenNew = true;
				t = 0;
			}
		}
	}

	public float diff(float nr1, float nr2)
	{
		return Mathf.Abs(nr1-nr2);
	}



	void loadWork()
	{
		StartCoroutine(loadNow(false));
	}



	IEnumerator loadNow(bool new_ = false)
	{
		// Set before the first yield so Update will not start another load while this one runs.
		loading = true;

		GameObject panel = contentHolder.transform.GetChild(0).gameObject;
		panel.SetActive(false);

		if(new_)
		{
			// Starts at 1 so the template panel survives; the lists are replaced and runtime
			// textures destroyed so a refresh starts from an empty feed.
			for(int x=1;x<contentHolder.transform.childCount;x++)
			{
				GameObject.Destroy(contentHolder.transform.GetChild(x).gameObject);
			}
			CountIndex = 0;

			names = new List<string>();
			ids = new List<string>();
			permalinks = new List<string>();
			urls = new List<string>();
			thumbs = new List<string>();
			flairs = new List<string>();
			scores = new List<float>();

			for(int x=0;x<Textures.Count;x++)
			{
				if(Textures[x] != null)
					Destroy(Textures[x]);
			}
			Textures = new List<Texture>();

			panels = new List<GameObject>();
		}

		spinner.SetActive(true);

		yield return 0;

		string webSite = "https://www.reddit.com/r/SculptPlus/.json?show=all";
				webSite += "&limit=16";

			// Continues the feed after the last stored post; after a refresh ids is empty and the
			// first page is fetched.
			if(ids.Count > 0)
				webSite +="&after="+ids[ids.Count-1];

		string agent = "android:com.Cylemex.SculptPlus:" + Application.version;
		UnityWebRequest www = UnityWebRequest.Get(webSite);
		www.SetRequestHeader("User-Agent", agent);
		www.SendWebRequest();

		while(www.isDone == false)
		{
			yield return 0;
		}

		// Errors are only logged; parsing below still runs whenever the download handler reports
		// done.
		if (www.isNetworkError || www.isHttpError)
        {
            Debug.Log(www.error);
        }

		if(www.downloadHandler.isDone)
		{
			string resultJson = www.downloadHandler.text;

			var json = JSON.Parse(resultJson);

			JSONArray children = json["data"]["children"].AsArray;
			Debug.Log("children.Count: "+children.Count);
			
			int newOnes = 0;
			for(int c =0; c<children.Count; c++)
			{
				JSONNode child = children[c]["data"];
				string url = child["url"];
				string flair = child["link_flair_text"];
				if(url.EndsWith("/") == false && flair == "Render")
				{
					string permalink = child["permalink"];
					Debug.Log("Approved: "+(string)child["approved"]);
					

					bool render = true;
					// Posts already seen, matched by permalink, are skipped so overlapping pages
					// add no duplicates; newOnes counts the posts added.
					if(render && !permalinks.Contains(permalink))
					{
						newOnes ++;

						//json
						ids.Add(child["name"]);
						names.Add(child["author"]);
						urls.Add(url);
						thumbs.Add(child["thumbnail"]);
						flairs.Add(flair);
						scores.Add(child["score"].AsFloat);
						permalinks.Add(permalink);
					}
				}
			}

			yield return 0;

			spinner.SetActive(false);

			//panels
			for(int i = CountIndex;i<names.Count;i++)
			{
				GameObject pan = Instantiate(panel);
				pan.transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>().texture = tempTex;
				pan.transform.GetChild(2).GetComponent<Text>().text = names[i];
				panels.Add(pan);

				// Scores are shortened by cutting digits, not rounding: 2399 gives "2.3k", 12345
				// gives "12.3k", 100000 and more gives ">100k", and negatives show "0".
				float points = scores[i];
				string pointsTxt = string.Empty;
				if(points < 0)
					pointsTxt = "0";
				else if(points < 1000)
					pointsTxt = points.ToString();
				else if(points < 10000)
					pointsTxt = points.ToString()[0]+"."+points.ToString()[1]+"k";
				else if(points < 100000)
					pointsTxt = points.ToString().Substring(0, 2)+"."+points.ToString()[2]+"k";
				else
					pointsTxt = ">100k";

				pan.transform.GetChild(3).transform.GetChild(0).GetComponent<Text>().text = pointsTxt;
				pan.transform.SetParent(contentHolder.transform, false);
				pan.SetActive(true);
			}

			yield return 0;

			//thumb
			for(int x = CountIndex;x<names.Count;x++)
			{
				//render deleted, skip
				if(urls[x] == "none")
					continue;

				// Downloads run one after another; each wait ends when the request finishes or
				// reports an error.
				WWW wwwT = new WWW(thumbs[x]);
				while (!wwwT.isDone && string.IsNullOrEmpty(wwwT.error)) 
				{
					yield return null;
				}

				Texture2D tex = wwwT.texture;
				wwwT.Dispose();
				if(tex != null)
				{
					panels[x].transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>().texture = tex;
					Textures.Add(tex);


					//true frame size
					float width;
					float height; 
					if(tex.height == tex.width)
					{
						width = 350;
						height = 350;
					}
					// The short side is set to 350 and the long side keeps the aspect ratio:
					// 200x400 gives 350x700, and 400x200 gives 700x350.
					if(tex.height > tex.width)
					{
						width = 350;
						height = 350 * ((float)tex.height / (float)tex.width);
					}
					else
					{
						height = 350;
						width = 350 * ((float)tex.width / (float)tex.height);
					}

					panels[x].transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width,height);
				}
			}
			
			//high res
			for(int x = CountIndex; x<names.Count;x++)
			{
				// Posts whose URL is "none" keep the placeholder and just hide the frame's second
				// child.
				if(urls[x] == "none")
				{
					panels[x].transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
					continue;
				}


				WWW wwwT = new WWW(urls[x]);
				while (!wwwT.isDone && string.IsNullOrEmpty(wwwT.error)) 
				{
					yield return null;
				}

				Texture2D tex = wwwT.texture;
				wwwT.Dispose();
				if(tex != null)
				{
					panels[x].transform.GetChild(0).transform.GetChild(0).GetComponent<RawImage>().texture = tex;
					Textures.Add(tex);


					//true frame size
					float width;
					float height; 
					if(tex.height > tex.width)
					{
						width = 350;
						height = 350 * ((float)tex.height / (float)tex.width);
					}
					else
					{
						height = 350;
						width = 350 * ((float)tex.width / (float)tex.height);
					}

					panels[x].transform.GetChild(0).transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(width,height);
				}
				panels[x].transform.GetChild(0).transform.GetChild(1).gameObject.SetActive(false);
			}

			// Moves past this load's posts so the next page builds only its own panels.
			CountIndex += newOnes;
		}

		www.Dispose();
		// Cleared even when the handler was not done, so a failed request does not block later
		// loads.
		loading = false;
		yield return 0;
	}



	public void site()
	{
		Application.OpenURL("https://www.reddit.com/r/SculptPlus/");
	}



	List<string> parseJson(string keyword, string text)
	{
		List<string> res = new List<string>();

		keyword = " \""+keyword+"\": ";
		int length = text.Length;
		int kLength = keyword.Length;
		int found = 0;
		for(int i=0;i<length-kLength;i++)
		{
			found =0;
			for(int k=0;k<kLength;k++)
			{
				if(text[i+k] == keyword[k])
					found ++ ;
				else
					break;
			}
			if(found == kLength)
			{

				string result = string.Empty;
				//we will get value for this keyword, for staters : lets find the first chr
				int start = i + kLength;
				if(text[start] == 'n'
				&& text[start+1] == 'u'
				&& text[start+2] == 'l'
				&& text[start+3] == 'l')
				{
					i += kLength + 4;
					res.Add("null");
				}
				else
				{
					start += 1; // remove (" chr), not interested in it
					for(int a=start;a<length-kLength;a++)
					{
						// The key must be quoted, with a space before it and ": " after it. A
						// value ends at a quote that is not escaped by a backslash and is followed
						// by a comma (44), so ' "a": "x", ' yields x, and a literal null yields
						// "null".
						if(text[a] == '\"' && text[a-1] != '\\' && text[a+1] == 44)
							break;
						result += text[a];
					}
					i += kLength + result.Length;
					res.Add(result);
				}
			}
		}

		return res;
	}
}
