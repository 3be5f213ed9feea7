/*
 * Stores an always-on-top toggle in PlayerPrefs, defaulting to on when no key exists. Init applies
 * the saved or default value before adding the listener, so setting isOn there does not fire the
 * handler twice.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayOnTop : PannelUiController {
    [SerializeField] private Toggle _toggle;
    private const            string PlayerPrefsKey = "PlayOnTopEnabled";

    public override void Init() {
        if (PlayerPrefs.HasKey(PlayerPrefsKey)) {
            bool saved = PlayerPrefs.GetInt(PlayerPrefsKey, 0) == 1;
            _toggle.isOn = saved;
            ChangeOnTopHandler(saved);
        }
        else {
            _toggle.isOn = true;
            ChangeOnTopHandler(true);
        }

        _toggle.onValueChanged.AddListener(ChangeOnTopHandler);
    }

    private void OnDestroy() {
        _toggle.onValueChanged.RemoveListener(ChangeOnTopHandler);
    }

    private void ChangeOnTopHandler(bool value) {
        // Each change is written and saved immediately, then applied to all windows.
        PlayerPrefs.SetInt(PlayerPrefsKey, value ? 1 : 0);
        PlayerPrefs.Save();

        TransparentWindowAndDragger.Instance.ChangeOnTopAllWindows(value);
    }
}
