/*
 * Panel that cycles through the ELanguages names with left and right buttons and wraps at both
 * ends. The choice is stored in PlayerPrefs as the Description attribute text of the enum member.
 * Init matches the stored code, or the OS code on first run, against those descriptions. Each
 * change raises OnLanguageChanged, then sets and re-reads LocalizationManager, saves the code and
 * refreshes the label. Init must run before the buttons are usable.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LanguageSwitcher : PannelUiController
{
    [SerializeField] private Button _leftButton;
    [SerializeField] private Button _rightButton;
    [SerializeField] private TextMeshProUGUI _languageText;

    /// <summary>
    /// Holds the enum names in declaration order, and _currentIndex points into this array.
    /// </summary>
    private string[] _languages;
    private int _currentIndex = 0;

    private const string _playerPrefsKey = "SelectedLanguage";

    public event Action<string> OnLanguageChanged;

    public override void Init()
    {
        _languages = Enum.GetNames(typeof(ELanguages));
        // With no saved key, the installed UI culture's ISO 639-2 code is used, such as "rus" for
        // Russian, and it works only if some Description equals it.
        var systemDefault = CultureInfo.InstalledUICulture.ThreeLetterISOLanguageName.ToLowerInvariant();
        var savedCode = PlayerPrefs.GetString(_playerPrefsKey, systemDefault);

        string savedLanguageString = null;
        foreach (ELanguages lang in Enum.GetValues(typeof(ELanguages)))
        {
            var attr = typeof(ELanguages).GetMember(lang.ToString())[0].GetCustomAttribute<DescriptionAttribute>();
            // The comparison ignores case, and only the first matching member is taken.
            if (attr != null && attr.Description.Equals(savedCode, StringComparison.OrdinalIgnoreCase))
            {
                savedLanguageString = lang.ToString();
                break;
            }
        }

        LocalizationManager.Read();
        // If no description matches, the first enum name is used.
        LocalizationManager.Language = savedLanguageString ?? _languages[0];

        _currentIndex = Array.IndexOf(_languages, LocalizationManager.Language);

        // Applying at Init raises the event and writes PlayerPrefs even when nothing changed.
        ApplyLanguage();
        UpdateLanguageText();

        _leftButton.onClick.AddListener(OnLeftClicked);
        _rightButton.onClick.AddListener(OnRightClicked);
    }

    private void OnDestroy()
    {
        _leftButton.onClick.RemoveListener(OnLeftClicked);
        _rightButton.onClick.RemoveListener(OnRightClicked);
    }

    private void OnLeftClicked()
    {
        // Adding the length keeps the value non-negative, so with 9 languages index 0 goes to 8.
        _currentIndex = (_currentIndex - 1 + _languages.Length) % _languages.Length;
        ApplyLanguage();
    }

    private void OnRightClicked()
    {
        _currentIndex = (_currentIndex + 1) % _languages.Length;
        ApplyLanguage();
    }

    private void ApplyLanguage()
    {
        string lang = _languages[_currentIndex];
        // Raised before Language is set, so listeners that read LocalizationManager.Language still
        // see the previous value.
        OnLanguageChanged?.Invoke(lang);

        LocalizationManager.Language = lang;
        LocalizationManager.Read();

        var attr = typeof(ELanguages).GetMember(lang)[0].GetCustomAttribute<DescriptionAttribute>();
        // A member without a Description isn't saved, so the stored code stays as it was.
        if (attr != null)
        {
            PlayerPrefs.SetString(_playerPrefsKey, attr.Description);
            PlayerPrefs.Save();
        }

        UpdateLanguageText();
    }

    private void UpdateLanguageText()
    {
        // The enum name itself is the localization key for the label.
        _languageText.text = LocalizationManager.Localize(_languages[_currentIndex]);
    }
}
