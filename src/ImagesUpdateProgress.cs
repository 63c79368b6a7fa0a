/*
 * Shows image synchronization progress as a localized label followed by the loaded and total
 * counts; it hides itself at Start and reappears on the first OnImageLoadComplete.
 */
using UnityEngine;
using UnityEngine.UI;

public class ImagesUpdateProgress : MonoBehaviour
{
	Text progressText;

	void Start ()
	{
		SynchronizationManager.OnImageLoadComplete += HandleOnImageLoadComplete;
		progressText = GetComponent<Text> ();
		progressText.text = TextManager._GetText ("Mise à jour : ", "Ecran de chargement, synchronisation");
		gameObject.SetActive (false);
	}

	void HandleOnImageLoadComplete (int loaded, int toLoad)
	{
		if (!gameObject.activeInHierarchy)
		{
			gameObject.SetActive (true);
		}
		// With loaded 3 and toLoad 10, the text is the label followed by 3/10.
		progressText.text = string.Format ("{0} {1}/{2}", TextManager._GetText ("Mise à jour : ", "Ecran de chargement, synchronisation"), loaded.ToString (), toLoad.ToString ());
	}

	void OnDestroy ()
	{
		SynchronizationManager.OnImageLoadComplete -= HandleOnImageLoadComplete;
	}
}
