/*
 * Shows a percentage as text clamped to 0–100 and as an Image fill fraction, so 45 gives "45" and
 * 0.45.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class BaseInfoSliderController : UiIniter {
    [SerializeField] protected TextMeshProUGUI _percentText;
    [SerializeField] protected Image           _slider;

    public virtual void SetValue(int percent) {
        _percentText.text = Mathf.Clamp(percent, 0, 100).ToString();
        _slider.fillAmount = (float)percent / 100;
    }
}
