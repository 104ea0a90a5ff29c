/*
 * Keeps the GameObject it is on alive across scene loads.
 */
using UnityEngine;

public class DontDestroy : MonoBehaviour {
	
	private void Start () {
        DontDestroyOnLoad(gameObject);
	}
}
