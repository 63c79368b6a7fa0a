// Stand-in for the Google Analytics plug-in component (found on the GameObject named "GAv3"):
// screens are recorded, nothing is sent.
using System.Collections.Generic;
using UnityEngine;

public class GoogleAnalyticsV3 : MonoBehaviour
{
	/// <summary>Every screen name logged through this component, oldest first.</summary>
	public readonly List<string> loggedScreens = new List<string>();

	public void LogScreen(string title)
	{
		loggedScreens.Add(title);
	}
}
