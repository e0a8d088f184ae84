/*
 * Counts every loaded Unity object by runtime type name on each GUI pass and lists the types as
 * blue labels, most numerous first, so growing counts can be watched while running.
 */
using UnityEngine;
using System.Collections.Generic;

public class DetectLeaks : MonoBehaviour {

	void OnGUI(){
		//all objects in the memory
		UnityEngine.Object[] oArray = (UnityEngine.Object[]) GameObject.FindObjectsOfType(typeof(UnityEngine.Object));
		Dictionary<string, int> statusDict = new Dictionary<string, int>();
		foreach(UnityEngine.Object o in oArray) {
			string key = o.GetType().ToString();
			if(statusDict.ContainsKey(key)) { 
				statusDict[key]++;
			} else {
				statusDict[key] = 1;
			}
		}

		List<KeyValuePair<string, int>> pairOList = new List<KeyValuePair<string, int>>(statusDict);
		pairOList.Sort(delegate (KeyValuePair<string, int> firstPair, KeyValuePair<string, int> nextPair) {
			// Arguments reversed so higher counts come first; equal counts keep no fixed order.
			return nextPair.Value.CompareTo(firstPair.Value);
		});
		foreach (KeyValuePair<string, int> pair in pairOList) {
			GUIStyle centeredStyle = new GUIStyle(GUI.skin.label);
			centeredStyle.normal.textColor = Color.blue; //color of text
			GUILayout.Label(pair.Key + ": " + pair.Value, centeredStyle);
		}
	} 
}
