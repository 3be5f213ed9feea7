/*
 * On Awake, loads the localization data and picks a language from the operating system. Nine
 * system languages map to ELanguages names, and any other value, including Unity's separate
 * simplified and traditional Chinese values, falls back to English.
 */
using Assets.SimpleLocalization.Scripts;
using UnityEngine;

public class LanguageController : MonoBehaviour
{
    private void Awake()
    {
        // Reads the data first, so the language set next refers to loaded tables.
        LocalizationManager.Read();
        SetDefaultLanguage();
    }

    private void SetDefaultLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.English:
                LocalizationManager.Language = ELanguages.English.ToString();
                break;

            case SystemLanguage.Polish:
                LocalizationManager.Language = ELanguages.Polish.ToString();
                break;

            case SystemLanguage.Russian:
                LocalizationManager.Language = ELanguages.Russian.ToString();
                break;

            case SystemLanguage.Chinese:
                LocalizationManager.Language = ELanguages.Chinese.ToString();
                break;

            case SystemLanguage.Italian:
                LocalizationManager.Language = ELanguages.Italian.ToString();
                break;

            case SystemLanguage.Spanish:
                LocalizationManager.Language = ELanguages.Spanish.ToString();
                break;

            case SystemLanguage.Portuguese:
                LocalizationManager.Language = ELanguages.Portuguese.ToString();
                break;

            case SystemLanguage.French:
                LocalizationManager.Language = ELanguages.French.ToString();
                break;

            // Japanese maps to the member named Japan, so that name becomes the language key.
            case SystemLanguage.Japanese:
                LocalizationManager.Language = ELanguages.Japan.ToString();
                break;

            default:
                LocalizationManager.Language = ELanguages.English.ToString();
                break;
        }
    }
}
