/*
 * Shows the localized string for _key in the TextMeshPro text on the same object. It sets the text
 * at Start, sets it again on each localization change, and unsubscribes on destroy.
 */
using TMPro;
using UnityEngine;

[RequireComponent(typeof(TextMeshProUGUI))]
public class LocalizeTextTMP : MonoBehaviour
{
    [SerializeField] private string _key;

    private TextMeshProUGUI _text;

    private void Awake()
    {
        _text = GetComponent<TextMeshProUGUI>();
    }

    private void Start()
    {
        // This runs before subscribing, so the label is filled even if no change event ever fires.
        UpdateText();
        Assets.SimpleLocalization.Scripts.LocalizationManager.OnLocalizationChanged += UpdateText;
    }

    private void OnDestroy()
    {
        Assets.SimpleLocalization.Scripts.LocalizationManager.OnLocalizationChanged -= UpdateText;
    }

    private void UpdateText()
    {
        Assets.SimpleLocalization.Scripts.LocalizationManager.Read();
        _text.text = Assets.SimpleLocalization.Scripts.LocalizationManager.Localize(_key);
    }
}
