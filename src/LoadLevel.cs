/*
 * Starts loading the scene named _levelName asynchronously once the first frame has finished.
 */
using UnityEngine;
using System.Collections;

public class LoadLevel : MonoBehaviour {

	[SerializeField]
	private string _levelName;

	IEnumerator Start () {
		yield return new WaitForEndOfFrame();
		UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(_levelName);
	}
}
