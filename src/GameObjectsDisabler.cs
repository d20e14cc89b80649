/*
 * While enabled, sets each listed object active to state; when disabled, to its opposite.
 */
using UnityEngine;

public class GameObjectsDisabler : MonoBehaviour {

	public GameObject[] gos;
	public bool state;

	void OnEnable() {
		foreach( GameObject go in gos ) {
			go.SetActive(state);
		}
	}

	void OnDisable() {
		foreach( GameObject go in gos ) {
			go.SetActive(!state);
		}
	}
}
