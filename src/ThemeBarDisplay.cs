/*
 * Shows a theme's name, text color, background and icon on a bar. The theme comes from one of
 * three places: the ThemeDisplayed setter, the current game's parameters when
 * setThemeAutomatically is set, or the first game of a round whenever ChallengeSummaryScoreLine
 * raises OnLoadRecap. Each of these paths ends in UpdateDisplay.
 */
using UnityEngine;
using UnityEngine.UI;
using Obtebex.DataStructs;

public class ThemeBarDisplay : MonoBehaviour
{
    private Theme theme;
    public Theme ThemeDisplayed {
        get { return theme; }
        set {
            theme = value;
            UpdateDisplay();
        }
    }

    public bool setThemeAutomatically = false;

    private Text textDisplay;
    private Image background;
    private Image picto;

	// Use this for initialization
	void Awake ()
	{
 		CacheComponents();

        // Subscribes to a static event, so OnDestroy must remove the handler or the event would
        // keep calling this destroyed component.
        ChallengeSummaryScoreLine.OnLoadRecap += HandleOnLoadRecap;
	}

    void HandleOnLoadRecap(Round round)
    {
        // Looks the theme up by the first game's id turned to a string, then refreshes.
        theme = ThemesManager.GetThemeById(round.firstGame.themeId.ToString());
        UpdateDisplay();
    }

    void Start()
    {
        UpdateDisplay();
        if (setThemeAutomatically)
        {
            if (GamesManager.CurrentGameParams != null && GamesManager.CurrentGameParams.theme != null)
            {
                this.ThemeDisplayed = GamesManager.CurrentGameParams.theme;
                Debug.Log("Theme bar display setting theme to : " +  GamesManager.CurrentGameParams.theme.name);
            }
        }
    }

    void CacheComponents()
    {
        Transform containerTransform = transform.FindChild("ThemeName");

        textDisplay = containerTransform.GetComponent<Text>();
        background = GetComponent<Image>();
        picto = containerTransform.GetComponentInChildren<Image>();
    }

    void UpdateDisplay()
    {
        // Does nothing until both a theme and the cached text exist; the three graphics are
        // enabled only once a theme has been drawn.
        if (this.theme != null && textDisplay != null)
        {
            textDisplay.text = this.theme.name;
            textDisplay.color = this.theme.color.HexToColor();
            background.sprite = ThemesManager.Instance.GetBackgroundFor(this.theme, background);
            picto.sprite = ThemesManager.Instance.GetIconFor(this.theme, picto);
            textDisplay.enabled = true;
            background.enabled = true;
            picto.enabled = true;
        }
    }

    void OnDestroy()
    {
        ChallengeSummaryScoreLine.OnLoadRecap -= HandleOnLoadRecap;
    }
}
