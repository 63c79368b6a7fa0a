/*
 * Resolves the player's locale from the device language, with a fallback, and maps it to a
 * SystemLanguage, an app id and a text set to load. UserLocale picks the locale on its first read
 * and raises OnLocaleChanged. Its setter accepts only locales that appear as values in
 * languageToLocale. UserLanguage builds the reverse map the first time it is read.
 */
using UnityEngine;
using System.Collections.Generic;

public static class Languages {

    public delegate void UserLocaleChanged(string locale);
    
    public static event UserLocaleChanged OnLocaleChanged;
    
    private static SystemLanguage userLanguage;
    private static string userLocale;

    /// <summary>
    /// Used when the device language has no entry in languageToLocale, and as the source of the
    /// fallback app id.
    /// </summary>
    private static string defaultLocale = "us";

    private static Dictionary<SystemLanguage, string> languageToLocale = new Dictionary<SystemLanguage, string>() {
        {SystemLanguage.English,    "us"},
        {SystemLanguage.Finnish,    "fi"},
        {SystemLanguage.French,     "fr"},
        {SystemLanguage.German,     "de"},
        {SystemLanguage.Hungarian,  "hu"},
        {SystemLanguage.Italian,    "it"},
        {SystemLanguage.Polish,     "pl"},
        {SystemLanguage.Portuguese, "br"},
        {SystemLanguage.Russian,    "ru"},
        {SystemLanguage.Spanish,    "es"}
    };

    private static Dictionary<string, int> localeToAppId = new Dictionary<string, int>() {
        {"us",  102},
        {"fi",  100},
        {"fr",  45},
        {"de",  98},
        {"hu",  97},
        {"it",  96},
        {"pl",  95},
        {"br",  99},
        {"ru",  94},
        {"es",  93}
    };

    /// <summary>
    /// Filled on first use by InitializeLocaleToLanguage. Every locale value in languageToLocale is
    /// distinct, so Add meets no duplicate key.
    /// </summary>
    private static Dictionary<string, SystemLanguage> localeToLanguage = new Dictionary<string, SystemLanguage>();

    public static SystemLanguage UserLanguage {
        get {
            if (localeToLanguage.Count == 0) {
                InitializeLocaleToLanguage();
            }

            return localeToLanguage[UserLocale];
        }
    }

    public static string UserLocale {
        get {
            string previousLocale = userLocale;
            SystemLanguage systemLang = Application.systemLanguage;

            // The locale is computed only while unset, so later reads keep it even if the device
            // language changes.
            if (string.IsNullOrEmpty(userLocale)) {
                userLocale = defaultLocale;
                if (languageToLocale.ContainsKey(systemLang)) {
                    userLocale = languageToLocale[systemLang];
                }
            }

            // previousLocale is null on the first read, so the event fires once when the locale is
            // first chosen; later reads find it unchanged and raise nothing.
            if (previousLocale == null || previousLocale != userLocale) {
                if (OnLocaleChanged != null) {
                    Debug.Log("Locale changed to " + userLocale);
                    OnLocaleChanged(userLocale);
                }
            }

            return userLocale.ToLowerInvariant();
        }
        set {
            // A rejected value is logged and the old locale kept, but OnLocaleChanged still fires
            // with the current locale.
            if (languageToLocale.ContainsValue(value)) {
                userLocale = value;
            } else {
                Debug.LogError("You are trying to set user locale to a value that is not present in the language/locale correspondances");
            }

            if (OnLocaleChanged != null) {
                OnLocaleChanged(userLocale);
            }
        }
    }

    public static int GetAppId() {
        // Starts from the default locale's id and is replaced when the current locale has its own
        // entry.
        int appId = localeToAppId[defaultLocale];
        string locale = UserLocale;
        
        if (localeToAppId.ContainsKey(locale)) {
            appId = localeToAppId[locale];
        }
        
        return appId;
    }

    public static void LoadLanguageToDisplay() {
        // The name is built from the locale in lower and upper case, so "fr" loads "fr_FR" and
        // "br" loads "br_BR".
        TextManager.LoadLanguage(UserLocale.ToLower()+"_"+UserLocale.ToUpper());
    }
    
    private static void InitializeLocaleToLanguage() {
        foreach (KeyValuePair<SystemLanguage, string> language in languageToLocale) {
            localeToLanguage.Add(language.Value, language.Key);
        }
    }
}
