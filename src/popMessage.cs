/*
 * Shows short toast messages as a stack on a shared canvas, with the newest at the top position.
 * show destroys any live toast with the same text, moves the older ones down, then spawns a copy
 * of the prefab colored by type and tracks it in pms. The prefab and canvas come from static
 * copies set in Start, so a Start must have run before show is called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class popMessage:MonoBehaviour{

	public static List<GameObject>pms=new List<GameObject>();
	static GameObject popMessagePrefabS, CanvasS;
	public GameObject Canvas;
	public GameObject popMessagePrefab;
	public enum type { normal, alert, error};
	void Start(){
		popMessagePrefabS= popMessagePrefab;
		CanvasS = Canvas;
	}
	public static void show(string message, type? type_ = null){
		Vector2 pos0=new Vector2(0,-62f);
		Vector2 messageDim=new Vector2(500f,70f);

		//search and remove identical messages
		for(int i=0;i<pms.Count;i++){
			// An entry turns null once popMessageInstance destroys its own object after fading
			// out, and such entries are pruned here.
			if(pms[i]==null){
				pms.RemoveAt(i);
				i--;
				continue;
			}
			popMessageInstance pm=pms[i].GetComponent<popMessageInstance>();
			if(message == pm.message) {
				GameObject.Destroy(pms[i].gameObject);
				pms.RemoveAt(i);
				i--;
			}
		}
		// With two toasts left, index 0 moves to -62-140=-202 and index 1 to -132, leaving -62
		// free for the new one. Only the oldest, index 0, keeps its first child active.
		for(int i=0;i<pms.Count;i++){
			if(pms[i]){
				pms[i].transform.GetChild(0).gameObject.SetActive(i==0);
				pms[i].GetComponent<RectTransform>().anchoredPosition=pos0-new Vector2(0,(pms.Count-i)*messageDim.y);
			}
		}

		GameObject t=GameObject.Instantiate(popMessagePrefabS);

		t.transform.GetChild(2).GetComponent<Text>().text=message;
		t.GetComponent<popMessageInstance>().message = message;

		Image image = t.transform.GetChild(1).GetComponent<Image>();
		// error gives (130,24,24), alert (130,130,24) and normal (24,130,24); no type gives gray
		// (150,150,150).
		Color32 color = type_.HasValue ? new Color32 (type_==type.error||type_==type.alert?(byte)130:(byte)24, type_==type.alert||type_==type.normal?(byte)130:(byte)24, 24, 255):
						new Color32 (150,150,150,255);
		image.color = color;
			
		t.GetComponent<RectTransform>().anchoredPosition=pos0;

		t.transform.SetParent(CanvasS.transform,false);
		pms.Add(t);
	}

}
