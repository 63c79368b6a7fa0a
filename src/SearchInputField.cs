using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using Obtebex.Remote;
using Obtebex.DataStructs;
using System;
using SimpleJSON;

[RequireComponent(typeof(InputField))]
public class SearchInputField : MonoBehaviour {

	public delegate void SearchPlayersLoaded( List<Obtebex.DataStructs.Player> searchPlayersList );
	public static event SearchPlayersLoaded OnSearchPlayersLoaded;

	public delegate void SearchClear();
	public static event SearchClear OnSearchClear;

	public Text noResults;
	public Button cancelButton;

	private InputField field;
	private string searchString = string.Empty; 
	private System.Timers.Timer searchTimer;
	private int timerDelay = 500;
	private List<Player> searchPlayersList;
	private bool startSearch = false;
	private bool isSearchStarted = false;
	private bool onEnable;
	// Use this for initialization
	void Start () {
		field = GetComponent<InputField>();
	}

	void Update () {

		// The timer fires on a worker thread and only sets startSearch. The request starts here on
		// the main thread. While a search is running, the flag stays set, so the latest text is
		// searched once that search ends.
		if (startSearch && this.isSearchStarted == false) {
			this.SearchPlayers(searchString);
			startSearch = false;
			noResults.gameObject.SetActive(false);
		} 
	}

	void OnEnable () {

		noResults.gameObject.SetActive(false);
		field = GetComponent<InputField>();

		if(field != null) 
		{
			field.Select();
			field.ActivateInputField();
		}

	}

	void OnGUI() {

		// Acts only when the text differs from the last seen value, because OnGUI can run several
		// times per frame.
		if (String.Compare(this.searchString, field.text) != 0) {

			this.searchString = field.text;	
			this.OnValueChange();
		}
	}

	void OnValueChange() {
		
		// Results are cleared on every change, which also stops the search still waiting for its
		// delay. A new search is only scheduled from three characters.
		if (searchTimer != null) {
			searchTimer.Stop();
		}
		if (this.searchString.Length >= 3) {
			this.LaunchTimer();
			if (OnSearchClear != null){
				OnSearchClear();
			}
		}
		else  {
			startSearch = false;
			if (OnSearchClear != null){
				OnSearchClear();
			}
		}
	}

	/// <summary>
	/// Clears the text field.
	/// </summary>
	public void ClearTextField() {
		field.text = String.Empty;
		if (OnSearchClear != null){
			OnSearchClear();
		}
	}

	private void LaunchTimer() {
		searchTimer = new System.Timers.Timer ();  
		searchTimer.Elapsed +=new System.Timers.ElapsedEventHandler(OnTimedEvent);   
		searchTimer.Interval = timerDelay;   
		// Fires once, 500 ms after the last change that started it.
		searchTimer.AutoReset = false;
		searchTimer.Enabled = true;
	}
	
	private void OnTimedEvent (System.Object source, System.Timers.ElapsedEventArgs e){  
		startSearch = true;
	}

	/// <summary>
	/// Searchs the players.
	/// </summary>
	/// <param name="playerPseudo">Player pseudo.</param>
	void SearchPlayers (string playerPseudo) {
		
		if( !String.IsNullOrEmpty(playerPseudo) ){

			this.isSearchStarted = true;

			Debug.Log("SeachPlayers : " + playerPseudo);
			RemoteRequest request = RemoteRequest.GetNewRequest("SearchPlayers");
			request.SetRequest(new APIRequest { url = "/user/" + Uri.EscapeDataString(playerPseudo) + "/search", successCallback = this.OnSearchPlayersRequestReceived, failureCallback = this.OnSearchPlayersRequestFailure }, false);
			request.SetAuthorization(LoginController.Auth);
			request.SendRequest();
		}
		
	}
	
	/// <summary>
	/// Retrieve the JSON data of the list of search friends.
	/// </summary>
	/// <param name="response">Response.</param>
	/// <param name="args">Arguments.</param>
	void OnSearchPlayersRequestReceived( APIResponse response, Hashtable args ){

		JSONNode searchPlayersAllData = JSON.Parse(response.body);

		// An unparsable body shows "no results" instead of raising the loaded event; an empty list
		// shows it too.
		if (searchPlayersAllData != null) {
			noResults.gameObject.SetActive(searchPlayersAllData["data"].Count == 0);
			Debug.Log("data : " +  searchPlayersAllData["data"]);
			JSONArray searchPlayersArray = (searchPlayersAllData["data"]).AsArray;
			this.searchPlayersList = new List<Player>();
			foreach(JSONNode dataJSON in searchPlayersArray) {
				Player player = new Player {
					id = dataJSON["id"].AsInt,
					pseudo =  dataJSON["pseudo"].Value,
					avatarValue = dataJSON["avatarValue"].Value,
					avatarType = dataJSON["avatarType"].Value,
					friendStatusId = dataJSON["friendStatusId"].Value
				};

				this.searchPlayersList.Add(player);
			}

			if (OnSearchPlayersLoaded != null) {
				Debug.Log("OnFriendsLoaded != NULL");
				OnSearchPlayersLoaded(this.searchPlayersList);
			}
			
		}
		else{
			noResults.gameObject.SetActive(true);
		}
		// Both callbacks reset this flag, which lets a pending search run.
		isSearchStarted = false;
		
	}
	
	/// <summary>
	/// Handles the failure of the players search request.
	/// </summary>
	/// <param name="response">Response.</param>
	/// <param name="args">Arguments.</param>
	void OnSearchPlayersRequestFailure( APIResponse response, Hashtable args ){
		
		Debug.Log("searchPlayersFailure");
		isSearchStarted = false;
		noResults.gameObject.SetActive(true);
	}
}
