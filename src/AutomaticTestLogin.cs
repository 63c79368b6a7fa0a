/*
 * On start, passes the inspector-set login, password and account type to the shared
 * LoginController as a Hashtable, starting a login without any user input.
 */
using UnityEngine;
using System.Collections;
using Obtebex.DataStructs;
using SimpleJSON;

public class AutomaticTestLogin : MonoBehaviour {
	public string login = "player@test-studio.example";
	public string password = "PASSWORD_PLACEHOLDER";
	public string accountTypeId = "email";

	// Use this for initialization
	void Start () {
		LoginController controller = LoginController.Instance;

		Hashtable user = new Hashtable();
		user.Add("login", login);
		user.Add("password", password);
		user.Add("accountTypeId", accountTypeId);
		controller.Login(user);
	}
}
