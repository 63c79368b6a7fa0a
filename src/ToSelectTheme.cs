/*
 * A single selectable theme button: setting Theme fills in the name, color, background and icon
 * and rebinds the click handler, which optionally asks SeedProvider for a new seed and then raises
 * the static OnThemeSelected with this theme.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;
using Obtebex;

public class ToSelectTheme : MonoBehaviour {

	private Theme theme;
	private Text themeDisplay;
	private Image picto;
	private Image background;
	private Button button;
	private Animator anim;

	public bool ShouldConsumeSeed = false;
	public bool Odd = false;

	public delegate void AnimationEnded();
	public delegate void ThemeSelected(Theme theme);
	
	public static event ThemeSelected OnThemeSelected;
	public static event ThemeSelected OnThemeChosen;
	public static event AnimationEnded OnAnimationEnded;

	public Theme Theme {
		get {
			return theme;
		}
		set {
			theme = value;
			UpdateComponent();
		}
	}

	void Awake(){
		CacheComponents ();
		// Awake runs during Instantiate, before a creator can assign the flag, so this reset does
		// not override a value set right after instantiation.
		ShouldConsumeSeed = false;
	}

	// Use this for initialization
	void Start () {
		CacheComponents();
		UseThemeImages ();
	}

	private void CacheComponents () {
		themeDisplay = transform.GetComponentInChildren<Text> ();
		// The icon Image is searched under the name Text, not under the root.
		picto = themeDisplay.GetComponentInChildren<Image>();
		background = GetComponent<Image> ();
		button = GetComponent<Button> ();
		anim = GetComponent<Animator> ();
	}

	private void UseThemeImages () {
		if(theme != null) {
			background.sprite = ThemesManager.Instance.GetBackgroundFor(theme, background);
			picto.sprite = ThemesManager.Instance.GetIconFor(theme, picto);
			
		} else {
			Debug.LogError("Theme display trying to get images with null theme", this);
		}
	}
	
	private void UpdateComponent () {
		// The setter can run before Awake on an inactive object, so missing references are cached
		// here first.
		if(themeDisplay == null || button == null || picto == null || background == null) {
			CacheComponents();
		}
		UseThemeImages ();
		themeDisplay.text = theme.name;
		themeDisplay.color = theme.color.HexToColor ();
		
		if(button != null) {
			// Clearing listeners first means repeated Theme assignments don't stack click handlers
			// added from code.
			button.onClick.RemoveAllListeners ();
			button.onClick.AddListener (() => {
				if(ShouldConsumeSeed) {
					SeedProvider.GenerateNewSeed();
				}
				if(OnThemeSelected != null) {
					OnThemeSelected(theme);
				}
			});
		}
	}

	public void Disappear(){
		gameObject.SetActive (false);
	}
}
