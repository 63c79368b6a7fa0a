/*
 * Fills one best-score row: rank, score, the localized "pts" label, and the theme's background,
 * statistics and icon images, plus its name and colour. Awake caches the child components by path.
 * UpdateDisplay writes the text and then calls SetThemesImages, which looks the theme up by its id
 * turned into a string.
 */
using UnityEngine;
using Obtebex.DataStructs;
using UnityEngine.UI;

public class BestScoreLine : GenericDisplay<BestScore> {

    private Text rankingText;
    private Image themeBackgroundImage;
    private Image themeLogo;
    private Text themeText;
    private Image scoreImage;
    private Text scoreText;
    private Text pointsText;

    void Awake(){

        this.rankingText = transform.Find("Ranking/Text").GetComponent<Text>();
        this.themeBackgroundImage = transform.FindChild("ThemeBackground").GetComponent<Image>();
        this.themeLogo = transform.Find("ThemeBackground/ThemeLogoImage").GetComponent<Image>();
        this.themeText = transform.Find("ThemeBackground/Text").GetComponent<Text>();
        this.scoreImage = transform.FindChild("ScoreImage").GetComponent<Image>();
        this.scoreText = transform.Find("ScoreImage/ScoreText").GetComponent<Text>();
        this.pointsText = transform.Find("ScoreImage/Text").GetComponent<Text>();

    }

    public override void UpdateDisplay(){
        rankingText.text = Model.rank.ToString();
        scoreText.text = Model.score.ToString();
        pointsText.text = TextManager._GetText("pts", "Abréviation de points (Meilleurs scores)");
        SetThemesImages();
    }

    void SetThemesImages()
    {

        Debug.Log("theme : " + Model.themeId);

        // Each image call passes its target Image along with the theme and image type.
        themeBackgroundImage.sprite = ThemesManager.Instance.GetImageFor(ThemesManager.GetThemeById(Model.themeId.ToString()), ThemeImageType.Background, themeBackgroundImage);
        scoreImage.sprite = ThemesManager.Instance.GetImageFor(ThemesManager.GetThemeById(Model.themeId.ToString()), ThemeImageType.Statistics, scoreImage);
        themeLogo.sprite = ThemesManager.Instance.GetImageFor(ThemesManager.GetThemeById(Model.themeId.ToString()), ThemeImageType.Icon, themeLogo);

        Theme t = ThemesManager.GetThemeById(Model.themeId.ToString());
        themeText.text = t.name;

        // An empty colour string leaves the theme text at its existing colour.
        if (string.Compare(ThemesManager.GetThemeById(Model.themeId.ToString()).color, string.Empty) != 0)
        {
            themeText.color = HexToColor(ThemesManager.GetThemeById(Model.themeId.ToString()).color);
        }
    }

    /// <summary>
    /// Reads the first six characters as RRGGBB hex pairs with alpha fixed at 255. For example,
    /// "FF8000" gives r 255, g 128, b 0. A leading '#' or fewer than six characters makes Parse or
    /// Substring throw.
    /// </summary>
    Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }


}
