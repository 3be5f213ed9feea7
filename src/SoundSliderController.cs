/*
 * Wraps a Slider and its percent label. Every value change, whether from the user or from
 * SetLoadedValue, updates the label and raises OnValueChanged with the raw value.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SoundSliderController : MonoBehaviour
{
    [SerializeField] Slider _slider;
    [SerializeField] TextMeshProUGUI _percentTMP;

    public event Action<float> OnValueChanged;

    private void Awake()
    {
        _slider.onValueChanged.AddListener(ChangeValueHandler);
    }

    private void OnDestroy()
    {
        _slider.onValueChanged.RemoveListener(ChangeValueHandler);
    }

    void ChangeValueHandler(float value)
    {
        // The "0" format rounds to a whole number, so 57.6 shows as "58%".
        _percentTMP.text = value.ToString("0") + "%";
        OnValueChanged?.Invoke(value);
    }

    public void SetLoadedValue(float value)
    {
        _percentTMP.text = value.ToString("0") + "%";
                // Assigning a different value fires the slider's onValueChanged, which runs
                // ChangeValueHandler and raises OnValueChanged.
                _slider.value = value;
    }
}
