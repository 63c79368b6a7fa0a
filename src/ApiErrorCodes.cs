using Obtebex.DataStructs;
using SimpleJSON;

/// <summary>
/// The message shown to the player for an error reply of the API, {"error": {"code": N, ...}}.
/// </summary>
public static class ApiErrorCodes {

	private const int AuthorizationFailed = 100;
	private const int NotFound = 101;
	private const int InvalidParameter = 102;
	private const int AccountAlreadyUsed = 700;
	public const int PseudoAlreadyUsed = 701;
	private const int UnknownAccount = 702;
	private const int ChallengeCanNotBeStarted = 703;
	private const int AlreadyFriends = 704;

	/// <summary>
	/// A body that is not an error reply, or an unknown code, gives the general message.
	/// </summary>
	public static string GetMessageForResponse(string body) {
		JsonError error = null;
		JSONNode json = JSON.Parse(body);
		if (json != null) {
			error = JSONParser.ParseJsonError(json["error"]);
		}

		int code = (error != null) ? error.code : -1;
		switch (code) {
			case AuthorizationFailed:
				return TextManager._GetText("Identifiant ou mot de passe incorrect", "Erreur API");
			case NotFound:
				return TextManager._GetText("L'élément demandé est introuvable", "Erreur API");
			case InvalidParameter:
				return TextManager._GetText("Une information est manquante ou invalide", "Erreur API");
			case AccountAlreadyUsed:
				return TextManager._GetText("Ce compte est déjà utilisé", "Erreur API");
			case PseudoAlreadyUsed:
				return TextManager._GetText("Ce pseudo est déjà utilisé", "Erreur API");
			case UnknownAccount:
				return TextManager._GetText("Ce compte n'existe pas", "Erreur API");
			case ChallengeCanNotBeStarted:
				return TextManager._GetText("Ce défi ne peut pas être lancé", "Erreur API");
			case AlreadyFriends:
				return TextManager._GetText("Vous êtes déjà amis, ou une demande a déjà été envoyée", "Erreur API");
			default:
				return TextManager._GetText("Une erreur est survenue, veuillez réessayer", "Erreur API");
		}
	}
}
