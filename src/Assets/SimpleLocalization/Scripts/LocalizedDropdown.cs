/*
 * Keeps a Dropdown's option labels and caption translated. Start localizes once and then
 * subscribes to LocalizationManager.OnLocalizationChanged, and OnDestroy unsubscribes so the event
 * no longer calls a destroyed component.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleLocalization.Scripts
{
  [RequireComponent(typeof(Dropdown))]
  public class LocalizedDropdown : MonoBehaviour
  {
    public string[] LocalizationKeys;

    public void Start()
    {
      Localize();

      LocalizationManager.OnLocalizationChanged += Localize;
    }

    public void OnDestroy()
    {
      LocalizationManager.OnLocalizationChanged -= Localize;
    }

    private void Localize()
    {
      Dropdown dropdown = this.GetComponent<Dropdown>();

      // Keys match options by index, so key i sets the label of option i; options past the key
      // count keep their text.
      for (int i = 0; i < LocalizationKeys.Length; i++)
      {
        dropdown.options[i].text = LocalizationManager.Localize(LocalizationKeys[i]);
      }

      // The caption is rewritten only when the selected index has a key: with 3 keys and value 4,
      // it stays as it was.
      if(dropdown.value < LocalizationKeys.Length)
      {
        dropdown.captionText.text = LocalizationManager.Localize(LocalizationKeys[dropdown.value]);
      }
    }
  }
}
