/*
 * Swaps TMP fonts on two groups of texts when LanguageSwitcher reports a change. The language name
 * is parsed to ELanguages and looked up in _fontPairs. A pair either gives one common font to both
 * groups or separate electrolize and impact fonts. An unknown name or a missing pair logs a
 * warning and leaves the fonts unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class LocalizedFontSwitcher : MonoBehaviour
{
    [SerializeField] private LanguageSwitcher _languageSwitcher;
    [SerializeField] private List<LanguageFontPair> _fontPairs;

    [Header("Font Assets")]
    [SerializeField] private TMP_FontAsset _electrolize;
    [SerializeField] private TMP_FontAsset _impact;

    [Header("Texts Using Fonts")]
    [SerializeField] private List<TextMeshProUGUI> _textsUsingElectrolize = new();
    [SerializeField] private List<TextMeshProUGUI> _textsUsingImpact = new();

    private void Start()
    {
        // Subscribes in Start, so a change raised before this Start is not seen.
        _languageSwitcher.OnLanguageChanged += LanguageChangedHandler;
    }

    private void OnDestroy()
    {
        _languageSwitcher.OnLanguageChanged -= LanguageChangedHandler;
    }

    private void LanguageChangedHandler(string language)
    {
        if (!Enum.TryParse(language, out ELanguages langEnum))
        {
            Debug.LogWarning($"[LocalizedFontSwitcher] Unknown language: {language}");
            return;
        }

        // The first pair for a language wins, and later duplicates are ignored.
        var pair = _fontPairs.FirstOrDefault(p => p.language == langEnum);
        if (pair == null)
        {
            Debug.LogWarning($"[LocalizedFontSwitcher] No font pair found for language: {langEnum}");
            return;
        }

        if (pair.isSingleFont)
        {
            //Та же логика но с одним шрифтом
            ApplyFontToGroupElectrolize(pair.common);
            ApplyFontToGroupImpact(pair.common);
        }
        else
        {
            ApplyFontToGroupElectrolize(pair.electrolize);
            ApplyFontToGroupImpact(pair.impact);
        }
    }

    /// <summary>
    /// Null entries in the list are skipped rather than throwing.
    /// </summary>
    public void ApplyFontToGroupElectrolize(TMP_FontAsset newFont)
    {
        foreach (var text in _textsUsingElectrolize)
        {
            if (text != null)
            {
                text.font = newFont;
            }
        }
    }

    public void ApplyFontToGroupImpact(TMP_FontAsset newFont)
    {
        foreach (var text in _textsUsingImpact)
        {
            if (text != null)
            {
                text.font = newFont;
            }
        }
    }

    /// <summary>
    /// common is read only when isSingleFont is set, and electrolize and impact are read only when
    /// it is not.
    /// </summary>
    [Serializable]
    public class LanguageFontPair
    {
        public bool isSingleFont;
        public ELanguages language;
        public TMP_FontAsset electrolize;
        public TMP_FontAsset impact;
        public TMP_FontAsset common;
    }
}
