/*
 * Drives the account screens end to end through their UI widgets: form sign-in, stored sign-in
 * across restarts, registration with pseudo suggestions, sign-out, password reset and change,
 * email and pseudo changes, and field checks. Each test starts the game through TestGame. It finds
 * widgets by path under Scene.Menus, fills InputFields and invokes button onClick handlers. It
 * then checks LoginController, the current menu, the newest popup and the server's Store. Submit
 * sets only the fields it is given, so a later submit of the same form keeps the earlier values.
 * Expected error texts come from ApiErrorCodes for a code rather than from copied strings.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class AccountsTests {

	static InputField Field(string path) {
		// The path is relative to the Menus root; Transform.Find returns null on a miss, so a
		// wrong path fails with a NullReferenceException at GetComponent rather than an assertion.
		return Scene.Menus.transform.Find(path).GetComponent<InputField>();
	}

	/// <summary>Types the values into the form's fields (name, value, ...) and clicks its submit button.</summary>
	static void Submit(string form, params string[] namesAndValues) {
		StandIn.Frame();
		// Names and values are read two at a time, so an odd count throws IndexOutOfRangeException
		// on the last name. With no pairs, as in Submit(form), only the button is clicked and the
		// fields keep what they held.
		for (int i = 0; i < namesAndValues.Length; i += 2) {
			Field(form + "/" + namesAndValues[i]).text = namesAndValues[i + 1];
		}
		// Each form must have a child named exactly SubmitButton.
		Scene.Menus.transform.Find(form + "/SubmitButton").GetComponent<Button>().onClick.Invoke();
		// Settling after the click lets every caller assert on the outcome right after Submit
		// returns.
		TestGame.Settle();
	}

	static void AssertPopup(string name, string text = null) {
		Popup popup = TestGame.LastPopup();
		// Compares the popup's GameObject name; a null text skips the check of its message.
		Assert.Equal(name, popup.name);
		if (text != null) Assert.Equal(text, popup.Text);
	}

	static string ApiMessage(int code) {
		// Wraps the code in the smallest error body, {"error": {"code": N}}, so expectations
		// follow ApiErrorCodes' own message for that code.
		return ApiErrorCodes.GetMessageForResponse("{\"error\": {\"code\": " + code + "}}");
	}

	static void OpenAccountScreen() {
		TestGame.SignIn();
		// Opens the account screen through the EventManager directly, without the profile menu
		// route that the back-navigation test clicks through.
		EventManager.Instance.TriggerRequestMenu("PersonalInformations");
	}

	[Fact]
	public void SignInGoesToTheMainMenuAndAWrongPasswordGetsAPopup() {
		TestGame.Start();
		Submit("HomeScreen/LoginForm", "login", "camille@example.com", "password", "lune17");
		AssertPopup("LoginAttemptFailure", ApiMessage(100));
		Assert.False(LoginController.IsLoggedIn);

		// Only the password is retyped; the login typed in the failed attempt is still in its
		// field.
		Submit("HomeScreen/LoginForm", "password", "soleil42");
		Assert.Equal("Camille", LoginController.Instance.CurrentPlayer.pseudo);
		Assert.Equal("MainMenuOnline", Scene.CurrentMenu());
	}

	[Fact]
	public void StoredSignInSignsInAgainAfterARestart() {
		TestGame.Start();
		TestGame.SignIn();
		// Keeping PlayerPrefs keeps what the sign-in stored, and the restart is expected to land
		// on ChallengesScreen, not on MainMenuOnline as after a form sign-in.
		TestGame.Start(keepPlayerPrefs: true);
		Assert.Equal("Camille", LoginController.Instance.CurrentPlayer.pseudo);
		Assert.Equal("ChallengesScreen", Scene.CurrentMenu());
	}

	[Fact]
	public void RegistrationOffersFreePseudosThenGoesToTheAvatars() {
		TestGame.Start();
		Submit("HomeScreen/RegisterForm", "pseudo", "lucas", "account", "zoe@example.com", "password", "jardin12");
		// The requested pseudo is expected to be refused with a popup of alternatives rather than
		// an account.
		AssertPopup("PseudoSuggestions");
		PseudoSuggestion[] rows = TestGame.LastPopup().GetComponentsInChildren<PseudoSuggestion>();
		// Rows are read in child order, so the suggestions must appear as lucas1, lucas2, lucas3.
		Assert.Equal(new[] { "lucas1", "lucas2", "lucas3" }, rows.Select(row => row.GetComponentInChildren<Text>().text));

		// Row index 1 is the second suggestion; choosing it should copy its text into the pseudo
		// field and close the popup.
		rows[1].GetComponent<Button>().onClick.Invoke();
		StandIn.Frame();
		Assert.Equal("lucas2", Field("HomeScreen/RegisterForm/pseudo").text);
		Assert.Null(TestGame.LastPopup());

		// No pairs: the form is resent with the chosen pseudo and the account and password typed
		// in the first submit.
		Submit("HomeScreen/RegisterForm");
		// RunUntil's result is asserted so a registration that never signs in fails here, not at a
		// null CurrentPlayer below.
		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer != null));
		Assert.Equal("lucas2", LoginController.Instance.CurrentPlayer.pseudo);
		Assert.Equal("SelectAvatar", Scene.CurrentMenu());
		Assert.Equal(new[] { 1, 2, 3 }, Scene.Menus.transform.Find("SelectAvatar").GetComponentsInChildren<AvatarButton>().Select(row => row.Model.id));
		// Reads the server Store to prove the account typed in the first submit reached the new
		// record.
		Assert.Equal("zoe@example.com", TestGame.Server.Store.ByPseudo("lucas2").account);
	}

	[Fact]
	public void SignOutForgetsThePlayerAndItsStoredSignIn() {
		TestGame.Start();
		OpenAccountScreen();
		// After sign-out the "auth" key must be gone from PlayerPrefs, besides the cleared
		// in-memory player.
		Scene.Menus.transform.Find("PersonalInformations/LogoutButton").GetComponent<Button>().onClick.Invoke();
		Assert.False(LoginController.IsLoggedIn);
		Assert.Null(LoginController.Instance.CurrentPlayer);
		Assert.Equal("HomeScreen", Scene.CurrentMenu());
		Assert.False(PlayerPrefs.HasKey("auth"));
	}

	[Fact]
	public void AtExitTheNewPasswordAndTheSignOutAreKeptForTheNextLaunch() {
		TestGame.Start();
		OpenAccountScreen();
		// Quitting right after the change means a relaunch that still signs in proves the saved
		// sign-in holds the new password.
		Submit("PersonalInformations/PasswordForm", "ActualPasswordField", "soleil42", "NewPasswordField", "ciel2024", "ConfirmPasswordField", "ciel2024");
		// Quit followed by Start with kept PlayerPrefs models exiting and launching again over the
		// same saved preferences.
		StandIn.Quit();
		TestGame.Start(keepPlayerPrefs: true);
		Assert.Equal("Camille", LoginController.Instance.CurrentPlayer.pseudo);

		// This sign-out happens in the relaunched session and must still reach the saved
		// preferences before the next quit.
		Scene.Menus.transform.Find("PersonalInformations/LogoutButton").GetComponent<Button>().onClick.Invoke();
		StandIn.Quit();
		TestGame.Start(keepPlayerPrefs: true);
		Assert.False(LoginController.IsLoggedIn);
		Assert.Equal("HomeScreen", Scene.CurrentMenu());
	}

	[Fact]
	public void PasswordResetIsSentForAKnownAccountOnly() {
		TestGame.Start();
		Submit("HomeScreen/PasswordForgottenForm", "EmailField", "nobody@example.com");
		// An unknown account gets code 702's message; a known one gets the success popup, whose
		// text is not checked.
		AssertPopup("PasswordForgottenFailure", ApiMessage(702));

		Submit("HomeScreen/PasswordForgottenForm", "EmailField", "camille@example.com");
		AssertPopup("PasswordForgottenSucceed");
	}

	[Fact]
	public void PasswordChangeChecksTheOldPasswordAndTheConfirmation() {
		TestGame.Start();
		OpenAccountScreen();
		Submit("PersonalInformations/PasswordForm", "ActualPasswordField", "lune17", "NewPasswordField", "ciel2024", "ConfirmPasswordField", "ciel2024");
		// A wrong current password is refused on the screen with its own popup.
		AssertPopup("WrongPasswordPopup");
		// NewPasswordField keeps ciel2024 from the previous submit; only the current password and
		// a mismatching confirmation change.
		Submit("PersonalInformations/PasswordForm", "ActualPasswordField", "soleil42", "ConfirmPasswordField", "ciel2025");
		AssertPopup("PasswordsDoNotMatchPopup");
		// The stored password is still the encoded old one, so neither refused attempt changed the
		// account.
		Assert.Equal(Controller.EncodePassword("soleil42"), TestGame.Server.Store.Player(1).password);

		// Only the confirmation is corrected; the other two fields keep their previous values.
		Submit("PersonalInformations/PasswordForm", "ConfirmPasswordField", "ciel2024");
		AssertPopup("ChangedPasswordPopup");
		Assert.Equal(Controller.EncodePassword("ciel2024"), TestGame.Server.Store.Player(1).password);
		// LoginController.Auth must equal the value built from the login and the new password, so
		// later requests stop using the old one.
		Assert.Equal(LoginController.Instance.GetAuthFor(new System.Collections.Hashtable { { "login", "camille@example.com" }, { "password", "ciel2024" } }), LoginController.Auth);

		// Changed meanwhile on another device: the server refuses, and the screen stays.
		TestGame.Server.Store.Player(1).password = Controller.EncodePassword("orage31");
		// The client knows ciel2024 as the current password, so only the server can refuse this
		// change, with code 100's message.
		Submit("PersonalInformations/PasswordForm", "ActualPasswordField", "ciel2024", "NewPasswordField", "pluie2025", "ConfirmPasswordField", "pluie2025");
		AssertPopup("PasswordUpdateFailure", ApiMessage(100));
		TestGame.LastPopup().GetComponent<Button>().onClick.Invoke();
		Assert.Equal("PersonalInformations", Scene.CurrentMenu());

		PersonalInformations infos = Scene.Menus.transform.Find("PersonalInformations").GetComponent<PersonalInformations>();
		// Object.Destroy takes effect at the end of the frame, hence the Frame before checking
		// that the screen left LoginController's static events.
		Object.Destroy(infos.gameObject);
		StandIn.Frame();
		Assert.False(TestGame.Listens(typeof(LoginController), "OnPasswordChanged", infos));
		Assert.False(TestGame.Listens(typeof(LoginController), "OnEmailChanged", infos));
	}

	[Fact]
	public void EmailChangeShowsTheNewAddress() {
		TestGame.Start();
		OpenAccountScreen();
		// Opening the screen fills InfosForm with the signed-in player's pseudo and email.
		Assert.Equal("Camille", Field("PersonalInformations/InfosForm/pseudo").text);
		Assert.Equal("camille@example.com", Field("PersonalInformations/InfosForm/email").text);

		// A refused change, code 700, keeps the shown email and leaves the typed address in its
		// field for another try.
		Submit("PersonalInformations/EmailForm", "NewEmailField", "lea@example.com", "PasswordField", "soleil42");
		AssertPopup("EmailUpdateFailure", ApiMessage(700));
		Assert.Equal("camille@example.com", Field("PersonalInformations/InfosForm/email").text);
		Assert.Equal("lea@example.com", Field("PersonalInformations/EmailForm/NewEmailField").text);

		// A successful change updates the shown email and the Store and empties the input field.
		Submit("PersonalInformations/EmailForm", "NewEmailField", "camille@new.example", "PasswordField", "soleil42");
		AssertPopup("ChangedEmailPopup");
		Assert.Equal("camille@new.example", Field("PersonalInformations/InfosForm/email").text);
		Assert.Equal("", Field("PersonalInformations/EmailForm/NewEmailField").text);
		Assert.Equal("camille@new.example", TestGame.Server.Store.Player(1).account);
	}

	[Fact]
	public void ClosingTheChangedEmailPopupGoesBackOneScreenWhenTheAccountScreenWasSeenTwice() {
		TestGame.Start();
		TestGame.SignIn();
		// Each pass opens the profile menu then the account screen, so the account screen is
		// reached twice; closing the success popup is expected to go back one screen, to
		// MyProfileMenu.
		for (int i = 0; i < 2; i++) {
			Scene.UI.menuBar.transform.Find("ProfileButton").GetComponent<Button>().onClick.Invoke();
			Scene.Menus.transform.Find("MyProfileMenu/ScrollRect/VerticalList/PlayerPresentation/UserRankingBox/MyAccountButton").GetComponent<Button>().onClick.Invoke();
		}
		Submit("PersonalInformations/EmailForm", "NewEmailField", "camille@new.example", "PasswordField", "soleil42");
		TestGame.LastPopup().GetComponent<Button>().onClick.Invoke();
		Assert.Equal("MyProfileMenu", Scene.CurrentMenu());
	}

	[Fact]
	public void ChangedPseudoAndEmailSignInAgain() {
		TestGame.Start();
		OpenAccountScreen();
		// Waiting for the new pseudo, then expecting MainMenuOnline, shows the player was signed
		// in again with the changed details.
		Submit("PersonalInformations/InfosForm", "pseudo", "Camomille", "email", "camo@example.com", "password", "soleil42");
		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer.pseudo == "Camomille"));
		Assert.Equal("camo@example.com", LoginController.Instance.CurrentPlayer.account);
		Assert.Equal("MainMenuOnline", Scene.CurrentMenu());

		// A Facebook account signs in again with its Facebook header.
		LoginController.Instance.Logout();
		// The test gives the Facebook sign-in its token and user id through these two variables.
		System.Environment.SetEnvironmentVariable("FACEBOOK_TOKEN", "EAAT0kHugo7f3c9a1d5e2b8c4f6a0d");
		System.Environment.SetEnvironmentVariable("FACEBOOK_USER_ID", "100004200000004");
		Scene.Menus.transform.Find("HomeScreen/FacebookButton").GetComponent<Button>().onClick.Invoke();
		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer != null));
		EventManager.Instance.TriggerRequestMenu("PersonalInformations");
		// No password is typed: a Facebook account changes pseudo and email without one, and no
		// popup may appear.
		Submit("PersonalInformations/InfosForm", "pseudo", "Hugolin", "email", "hugo@example.com");
		Assert.True(StandIn.RunUntil(() => LoginController.Instance.CurrentPlayer.pseudo == "Hugolin"));
		Assert.Null(TestGame.LastPopup());
		Assert.Equal("MainMenuOnline", Scene.CurrentMenu());
	}

	[Fact]
	public void FormsStopEmptyOrMalformedFields() {
		TestGame.Start();
		// The pseudo passes but the account value has no at sign: each field's ValidationImage
		// shows ValidIcon or InvalidIcon, and no account is created.
		Submit("HomeScreen/RegisterForm", "pseudo", "Zoe", "account", "zoe.example.com", "password", "jardin12");
		Assert.Equal("ValidIcon", Scene.Menus.transform.Find("HomeScreen/RegisterForm/pseudo/ValidationImage").GetComponent<Image>().sprite.name);
		Assert.Equal("InvalidIcon", Scene.Menus.transform.Find("HomeScreen/RegisterForm/account/ValidationImage").GetComponent<Image>().sprite.name);
		Assert.Null(TestGame.Server.Store.ByPseudo("Zoe"));

		// An empty login is expected to stop quietly: no player and no popup.
		Submit("HomeScreen/LoginForm", "login", "", "password", "soleil42");
		Assert.Null(LoginController.Instance.CurrentPlayer);
		Assert.Null(TestGame.LastPopup());
	}
}
