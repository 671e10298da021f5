/*
 * Fades one toast in, keeps it up for a time based on its word count, fades it out and destroys
 * it. popMessage.show sets message right after Instantiate, before this Start runs.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class popMessageInstance : MonoBehaviour {

	public string message;
	float wait=0;
	public CanvasGroup cg;
	void Start () {
		// it takes ~ 130 words/minute to be comfortable reading. messageLength in words
		cg.alpha=0f;
		float wordsPerMinute=130;
		float messageLength=message.Split(' ').Length;
		// The reading pace is 130/60, about 2.17 words per second, so a 13-word message waits 6
		// seconds. Words are counted by splitting on spaces, so double spaces add to the count.
		wait= messageLength/(wordsPerMinute/60f);//time in seconds
		StartCoroutine(slide());
	}
	IEnumerator slide(){
		float speed = .02f;
		float steps = 6;
		// Seven steps of 0.02 seconds take alpha from 0 to 1, about 0.14 seconds each way.
		for (int x = 0; x <= steps; x++) {
			cg.alpha = (x/steps);
			yield return new WaitForSeconds(speed);
		}
		yield return new WaitForSeconds(wait);
		for (int x = 0; x <= steps; x++) {
			cg.alpha = 1-(x/steps);
			yield return new WaitForSeconds(speed);
		}
		Destroy(gameObject);

	}
}
