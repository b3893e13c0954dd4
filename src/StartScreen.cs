/*
 * Waits one second of scaled time, then loads the PaintSpot scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class StartScreen : MonoBehaviour {
	IEnumerator Start () {
			yield return new WaitForSeconds (1);
			SceneManager.LoadScene ("PaintSpot");
	}
}
