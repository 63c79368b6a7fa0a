// The host's part, accounts: the HomeScreen's sign-in, registration and password-reset forms and
// its Facebook sign-in, and the account screen PersonalInformations (its forms, the sign-out, the
// Facebook and the avatar buttons). Each form is a FormHandler that sends its fields, keyed by
// their names, to LoginController; each field has its InputValidator.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene {

	static Sprite validFieldIcon;
	static Sprite invalidFieldIcon;

	static partial void AccountMenus() {
		validFieldIcon = Placeholder("ValidIcon");
		invalidFieldIcon = Placeholder("InvalidIcon");

		Transform home = Menus.transform.Find("HomeScreen");
		AccountForm(home, "LoginForm", "LoginWithEmail",
			AccountField("login", FieldRule(ValidationType.NotEmpty)),
			AccountField("password", FieldRule(ValidationType.NotEmpty)));
		InputField pseudo = AccountField("pseudo", FieldRule(ValidationType.NotEmpty), FieldRule(ValidationType.MaxLength, "20"));
		pseudo.gameObject.AddComponent<OnPseudoChosenListener>();
		AccountForm(home, "RegisterForm", "Register",
			pseudo,
			AccountField("account", FieldRule(ValidationType.Email)),
			AccountField("password", FieldRule(ValidationType.MinLength, "6")));
		AccountForm(home, "PasswordForgottenForm", "AskForPasswordReset",
			AccountField("EmailField", FieldRule(ValidationType.Email)));
		AccountButton(home, "FacebookButton").onClick.AddListener(FacebookManager.Instance.FBLogin);

		Menu("PersonalInformations", menu => {
			PersonalInformations infos = menu.gameObject.AddComponent<PersonalInformations>();
			infos.pseudoField = AccountField("pseudo", FieldRule(ValidationType.NotEmpty), FieldRule(ValidationType.MaxLength, "20"));
			infos.emailField = AccountField("email", FieldRule(ValidationType.Email));
			infos.passwordField = AccountField("password", FieldRule(ValidationType.NotEmpty));
			infos.newEmailField = AccountField("NewEmailField", FieldRule(ValidationType.Email));
			infos.newEmailPasswordField = AccountField("PasswordField", FieldRule(ValidationType.NotEmpty));
			menu.OnWillEnter.AddListener(infos.LoadInformations);

			AccountForm(menu.transform, "InfosForm", "ModifyUserInfos", infos.pseudoField, infos.emailField, infos.passwordField);
			AccountForm(menu.transform, "EmailForm", "ChangeEmail", infos.newEmailField, infos.newEmailPasswordField);
			AccountForm(menu.transform, "PasswordForm", "ChangePassword",
				AccountField("ActualPasswordField", FieldRule(ValidationType.NotEmpty)),
				AccountField("NewPasswordField", FieldRule(ValidationType.MinLength, "6")),
				AccountField("ConfirmPasswordField", FieldRule(ValidationType.NotEmpty)));

			Button logout = new GameObject("LogoutButton").AddComponent<Button>();
			logout.transform.SetParent(menu.transform, false);
			logout.onClick.AddListener(LoginController.Instance.Logout);
			logout.onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("HomeScreen"));
			// Its popup offers a player not connected to Facebook to move the account to it.
			AccountButton(menu.transform, "FacebookButton").onClick.AddListener(FacebookManager.Instance.GetProfilePicture);
			AccountButton(menu.transform, "ChangeAvatarButton").onClick.AddListener(() => EventManager.Instance.TriggerRequestMenu("SelectAvatar"));
		});
	}

	/// <summary>A button named name under parent.</summary>
	static Button AccountButton(Transform parent, string name) {
		Button button = new GameObject(name).AddComponent<Button>();
		button.transform.SetParent(parent, false);
		return button;
	}

	/// <summary>A form under parent holding the fields and a SubmitButton that submits it.</summary>
	static void AccountForm(Transform parent, string name, string methodToCall, params InputField[] fields) {
		GameObject form = Inactive(name, parent);
		FormHandler handler = form.AddComponent<FormHandler>();
		handler.receiver = LoginController.Instance.gameObject;
		handler.methodToCall = methodToCall;
		foreach (InputField field in fields) {
			field.transform.SetParent(form.transform, false);
			field.gameObject.SetActive(true);
		}
		Button submit = new GameObject("SubmitButton").AddComponent<Button>();
		submit.transform.SetParent(form.transform, false);
		submit.onClick.AddListener(handler.SubmitData);
		form.SetActive(true);
	}

	/// <summary>An input field (not yet placed) with its validator and its ValidationImage.</summary>
	static InputField AccountField(string name, params InputValidation[] validations) {
		GameObject field = Inactive(name, null);
		InputValidator validator = field.AddComponent<InputValidator>();
		validator.validations = validations;
		validator.validIcon = validFieldIcon;
		validator.invalidIcon = invalidFieldIcon;
		Image image = new GameObject("ValidationImage").AddComponent<Image>();
		image.transform.SetParent(field.transform, false);
		image.enabled = false;
		return field.GetComponent<InputField>();
	}

	static InputValidation FieldRule(ValidationType type, string param = null) {
		return new InputValidation { type = type, param = param };
	}
}
