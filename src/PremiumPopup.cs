/*
 * A fullscreen popup that sells the premium pack. InitWithPayment either shows the unlocked state
 * or shows the price. If the price is unknown, it starts a store load, which Update polls until
 * the store initializes or 5 seconds pass, then shows the price or an unavailable message. A
 * purchase goes through StoreManager.BuyProduct, and SuccessCallback or FailCallback reports the
 * result in a new Popup; success also unlocks premium. Update switches to the unlocked display as
 * soon as the user becomes premium.
 */
using UnityEngine;
using UnityEngine.UI;

public class PremiumPopup : FullscreenPopup
{
    /// <summary>
    /// True between StartLoadingProduct and StopLoadingProduct; timeout accumulates seconds only
    /// while it is set.
    /// </summary>
    private bool loadingProduct;
    private float timeout;
    /// <summary>
    /// Set once PremiumUser has run, which stops Update from checking the premium state again.
    /// </summary>
    private bool premiumDisplay;

    private Text premiumPackText;
    private Text removeAdText;
    private Text animatedAvatarsText;
    private Text premiumPriceText;
    private Button premiumButton;
    private Button quitButton;
    private Text premiumUnlockedText;


    void Awake()
    {
        premiumPackText = transform.FindChild("Background/PremiumPackText").GetComponent<Text>();
        removeAdText = transform.FindChild("Background/PremiumDescriptionBackground/EraseAdText").GetComponent<Text>();
        animatedAvatarsText = transform.FindChild("Background/PremiumDescriptionBackground/AnimatedAvatarsText").GetComponent<Text>();

        premiumPriceText = transform.FindChild("Background/PriceButton/Text").GetComponent<Text>();
        premiumButton = transform.FindChild("Background/PriceButton").GetComponent<Button>();
        quitButton = transform.FindChild("QuitButton").GetComponent<Button>();
        premiumUnlockedText = transform.FindChild("Background/PremiumUnlockedText").GetComponent<Text>();
	}

    void SetStrings()
    {
        premiumPackText.text = TextManager._GetText("Pack Premium", "Titre du Popup d'achat du pack premium");
        removeAdText.text = TextManager._GetText("Suppression de la pub", "Contenu du Popup d'achat du pack premium");
        animatedAvatarsText.text = TextManager._GetText("10 avatars animés", "Contenu du Popup d'achat du pack premium");
    }

    /// <summary>
    /// Declared with `new`, so it hides the base method and runs only when called through a
    /// PremiumPopup-typed reference.
    /// </summary>
    public new void InitWithPayment()
    {
        base.InitWithPayment();

        if (UserManager.Instance.IsPremium())
        {
            Debug.LogError(">>>>> IS PREMIUM !!!");

            PremiumUser();
        }
        else
        {
            Debug.LogError(">>>>> NOT PREMIUM :(");

            string productPrice = StoreManager.Instance.GetProductPrice(StoreManager.productIdentifier);
            if (productPrice == null)
            {
                StartLoadingProduct();
            }
            else
            {
                LoadingProductSucceeded(productPrice);
            }
        }

        quitButton.onClick.RemoveAllListeners();
        quitButton.onClick.AddListener(() =>
        {
            Close();
        });

        SetStrings();
    }

    void Update()
    {
        if (!premiumDisplay && UserManager.Instance.IsPremium())
        {
            PremiumUser();
            return;
        }

        if (loadingProduct)
        {
            timeout += Time.deltaTime;
        }

        // Example: at 60 frames per second with the store never initializing, timeout passes 5
        // after about 300 frames, and StopLoadingProduct then shows whatever price is available.
        if ((loadingProduct && StoreManager.Instance.StoreInitialized) || timeout > 5f)
        {
            StopLoadingProduct();
        }
    }

    void StartLoadingProduct()
    {
        LoadingOverlay.ShowLoadingOverlay();
        loadingProduct = true;
        // Clearing the flag before LoadProduct makes Update wait for a fresh initialization signal
        // rather than a stale one.
        StoreManager.Instance.StoreInitialized = false;
        StoreManager.Instance.LoadProduct();
    }

    void StopLoadingProduct()
    {
        loadingProduct = false;
        LoadingOverlay.HideLoadingOverlay();

        string productPrice = StoreManager.Instance.GetProductPrice(StoreManager.productIdentifier);
        if (productPrice != null)
        {
            LoadingProductSucceeded(productPrice);
        }
        else
        {
            LoadingProductFailed();
        }
    }

    /// <summary>
    /// Resets the timeout and leaves the buy button visible but disabled, with the unavailable text
    /// shown as its label.
    /// </summary>
    void LoadingProductFailed()
    {
        timeout = 0f;
        premiumButton.gameObject.SetActive(true);
        premiumButton.interactable = false;
        premiumPriceText.text = TextManager._GetText("Indisponible actuellement", "Message affiché lorsque le chargement du store a échoué");
    }

    /// <summary>
    /// Hides the buy button and shows the unlocked text in its place.
    /// </summary>
    void PremiumUser()
    {
        premiumDisplay = true;
        premiumButton.gameObject.SetActive(false);
        premiumUnlockedText.gameObject.SetActive(true);
        premiumUnlockedText.text = TextManager._GetText("Pack Premium débloqué", "Message affiché lorsque l'utilisateur est premium.");
    }

   /// <summary>
   /// Hides the overlay shown when the purchase started, shows a confirmation popup with the
   /// error-sound flag set, then unlocks premium and switches the display.
   /// </summary>
   public void SuccessCallback(string args)
   {
       LoadingOverlay.HideLoadingOverlay();

       Popup popup = Popup.GetNewPopup("SuccessPremium");
       popup.InitWith(TextManager._GetText("Le Pack Premium a été débloqué avec succès. Vous pouvez retrouver vos avatars débloqués dans la catégorie Mon Compte.", "Message de succès lors de l'achat du Pack Premium."), default(Popup.PopupCallbacks));
       popup.SetAsErrorPopup(true);
       popup.Open();

       UserManager.Instance.UnlockPremium();
       PremiumUser();
   }

   public void FailCallback(string args)
   {
       LoadingOverlay.HideLoadingOverlay();

       Popup popup = Popup.GetNewPopup("FailPremium");
       popup.InitWith(TextManager._GetText("L'achat du Pack Premium a échoué.", "Message d'échec lors de l'achat du Pack Premium."), default(Popup.PopupCallbacks));
       popup.SetAsErrorPopup(true);
       popup.Open();
   }

    /// <summary>
    /// Listeners are cleared before adding the purchase handler, so repeated calls never stack
    /// several purchases on one tap. The handler shows the loading overlay and passes the player
    /// id, app id and locale to the store.
    /// </summary>
    void LoadingProductSucceeded(string productPrice)
    {
        StoreManager.StoreCallback successCallback = new StoreManager.StoreCallback(SuccessCallback);
        StoreManager.StoreCallback failCallback    = new StoreManager.StoreCallback(FailCallback);

        premiumButton.gameObject.SetActive(true);
        premiumButton.interactable = true;
        premiumPriceText.text = productPrice;
        premiumButton.onClick.RemoveAllListeners();
        premiumButton.onClick.AddListener(() =>
        {
            LoadingOverlay.ShowLoadingOverlay();
            StoreManager.Instance.BuyProduct(StoreManager.productIdentifier, LoginController.Instance.CurrentPlayer.id.ToString(),
                Languages.GetAppId().ToString(), Languages.UserLocale, successCallback, failCallback);
        });
    }

    /// <summary>
    /// Also declared with `new`; it plays the unlock sound after the base Open.
    /// </summary>
    public new void Open()
    {
        base.Open();
        EventManager.Instance.TriggerPlaySoundEffect("ecran_deblocage_trophee");
    }
}
