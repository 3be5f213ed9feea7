/*
 * Keeps a Text component showing the translation of LocalizationKey. Start sets it and subscribes
 * to LocalizationManager.OnLocalizationChanged, and OnDestroy removes that handler.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Assets.SimpleLocalization.Scripts
{
  [RequireComponent(typeof(Text))]
  public class LocalizedText : MonoBehaviour
  {
    public string LocalizationKey;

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
      this.GetComponent<Text>().text = LocalizationManager.Localize(LocalizationKey);
    }
  }
}
