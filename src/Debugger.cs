/*
 * Collects keyed debug messages in a static Hashtable, where logging to an existing key replaces
 * its message. Every LateUpdate rewrites textContent with one line per stored message, in
 * Hashtable order.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Debugger : MonoBehaviour
{
	
	public UnityEngine.UI.Text textContent;

	public static Hashtable logs;

	public Debugger ()
	{
	}

	public static void Log(string key, string message)
	{
		if (Debugger.logs == null)
			Debugger.logs = new Hashtable();
		if (Debugger.logs.ContainsKey(key))
			Debugger.logs[key] = message;
		else
			Debugger.logs.Add(key, message);
	}

	private void LateUpdate()
	{
		if (Debugger.logs == null)
			return;
		this.textContent.text = string.Empty;
		string[] items = new string[Debugger.logs.Values.Count];
		Debugger.logs.Values.CopyTo(items, 0);
		for (int index = 0; index < items.Length; ++index)
		{
			textContent.text += items[index] + "\n";
		}
	}
}
