using UnityEngine;
using Obtebex.DataStructs;
using UnityEngine.UI;
using System;

/// <summary>
/// Button for one avatar in the picker or, when isFacebookButton is set, the button that opens
/// Facebook registration and has no locked or animated children.
/// </summary>
public class AvatarButton : GenericDisplay<PlayerAvatar> {

    public bool isFacebookButton; // true for the button that open Facebook registration screen

    private Image avatarImage; // The avatar button
    private Image avatarLocked; // The avatar locked button
    private Image avatarAnimated; // The avatar animated button
    private Image avatarBackground; // The avatarBackground

    private Button avatarButton; // The clickable avatar button
    private Button lockedButton; // The clickable locked button

    private AvatarImage avatar; // The avatar with all data we need
    private bool isUnlock = true; // True if the avatar is unlocked
    public delegate void ChoseAvatar(PlayerAvatar avatarChosen);
    public static event ChoseAvatar OnAvatarChosen;

    /// <summary>
    /// Unity event Awake
    /// </summary>
    void Awake() {

        avatarImage = transform.FindChild("AvatarButton").GetComponent<Image>();
        avatarButton = transform.FindChild("AvatarButton").GetComponent<Button>();

        // The Facebook button has no AvatarLocked or AvatarAnimated children, so those fields stay
        // null for it and each later use checks the same flag first.
        if (!isFacebookButton) {

            avatarLocked = transform.FindChild("AvatarLocked").GetComponent<Image>();
            avatarAnimated = transform.FindChild("AvatarAnimated").GetComponent<Image>();
            lockedButton = transform.FindChild("AvatarLocked").GetComponent<Button>();

        }

        avatarBackground = this.transform.GetComponent<Image>();
        avatar = new AvatarImage();

        // Every button hears every selection, so choosing one avatar can hide the highlight on all
        // the others.
        AvatarsManager.OnUpdateAvatarsButtons += HandleOnUpdateAvatarsButtons;

    }

    void OnDestroy() {
        AvatarsManager.OnUpdateAvatarsButtons -= HandleOnUpdateAvatarsButtons;
    }

    // Handle OnUpdateAvatarButtons event
    void HandleOnUpdateAvatarsButtons(int avatarId)
    {
        HideAvatarBackground(avatarId);
    }

    // Set the avatar locked
    private void SetAvatarLocked() {
        avatarLocked.enabled = true;
        isUnlock = false;
    }

    // Set the avatar unlocked
    private void SetAvatarUnlocked() {
        avatarLocked.enabled = false;
        isUnlock = true;
    }

    /// <summary>
    /// Update the avatarButton's display.
    /// </summary>
    public override void UpdateDisplay() {

        if (!isFacebookButton) {

            // First, we need all the avatar's data
            avatar = AvatarsManager.Instance.GetById(Model.id);

            // Starter avatars are always open. Levelup avatars open once the player's level
            // reaches unlockValue, so level 5 with unlockValue 5 unlocks. Premium avatars open
            // only for premium users.
            if (avatar.unlockCondition.Contains("starter") ||
                (avatar.unlockCondition.Contains("levelup") && (LoginController.Instance.CurrentPlayer.statistics.level >= avatar.unlockValue)) ||
                (avatar.unlockCondition.Contains("premium") && (UserManager.Instance.IsPremium()))) {

                SetAvatarUnlocked();

            } else {

                SetAvatarLocked();

            }

            // Any type other than "normal" also shows the animated overlay.
            if (!avatar.type.Contains("normal")) {

                avatarAnimated.enabled = true;

            }

        }

        // Avatar normal or gan
        avatarImage.sprite = AvatarsManager.Instance.GetAvatar(avatar.type, avatar.id.ToString(), avatarImage);

        // if it's Unlock we allow to choose this avatar
        if (isUnlock){
            // RemoveAllListeners keeps repeated UpdateDisplay calls from stacking click handlers.
            avatarButton.onClick.RemoveAllListeners();
            avatarButton.onClick.AddListener(() => {

                if (!isFacebookButton && OnAvatarChosen != null) {
                    OnAvatarChosen(Model);
                }

                ShowAvatarBackground();

            });
        }

        // Else if it's locked we show a popup
        if (!isUnlock && !isFacebookButton) {
            lockedButton.onClick.RemoveAllListeners();
            lockedButton.onClick.AddListener(() => {
               
                // A locked premium avatar leads to payment. Any other locked avatar shows the
                // required level, with {1} filled by a line break.
                if (avatar.unlockCondition.Contains("premium")) {
					EventsManager.Instance.LaunchPaymentEvent ();
                } else {
                    Popup myPopup = Popup.GetNewPopup("lockedPopup");
                    myPopup.InitWith(TextManager._GetTextWithParams(
                        "Vous devez attendre le niveau {0} {1}pour débloquer cet avatar.", "Popup de la vue Avatar, {1} est un retour à la ligne"
                        , avatar.unlockValue, System.Environment.NewLine));

                    myPopup.Open();
                }
            });
        }
    }

    // Check if the current avatar is this
    public void CheckButtonAvatarBackground(){

        string currentAvatar = LoginController.Instance.CurrentPlayer.avatarValue;

        // Highlights this button only when its imageString matches the player's stored
        // avatarValue.
        if (string.Compare(currentAvatar, Model.imageString) == 0){
            ShowAvatarBackground();
        }

    }

    // Show avatarBackground
    public void ShowAvatarBackground(){

        avatarBackground.enabled = true;

    }

    // Hide avatarBackground
    public void HideAvatarBackground(int avatarId){

        if (!isFacebookButton)
        {
            // The button whose id was just chosen keeps its highlight and every other one is
            // hidden. The Facebook button is never hidden here.
            if (avatarBackground != null && avatarId != this.Model.id)
            {

                avatarBackground.enabled = false;

            }
        }
    }
}
