/*
 * Vertical fill bar that fills from the bottom by current/max, with optional text showing the raw
 * value.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FillupUi : MonoBehaviour
{
    [SerializeField]
    protected Image _fillImage;

    [SerializeField]
    private TextMeshProUGUI _value;

    private void Awake()
    {
        // These fill settings are forced in Awake, so the image's inspector setup doesn't matter.
        _fillImage.type = Image.Type.Filled;
        _fillImage.fillMethod = Image.FillMethod.Vertical;
        _fillImage.fillOrigin = (int)Image.OriginVertical.Bottom;
    }

    public virtual void SetValue(float maxValue, float currentValue)
    {    
        // Guards against dividing by a max of 0 or less; the bar empties and the text shows "0".
        if (maxValue <= 0f)
        {
            _fillImage.fillAmount = 0f;

            if(_value != null)
            {
                _value.text = "0";
            }
            return;
        }

        // Example: max 80 and current 20 give 0.25, while current 100 is clamped to 1.
        _fillImage.fillAmount = Mathf.Clamp01(currentValue / maxValue);

        if(_value != null)
        {
            // "F6" gives six decimals, so 20 shows as "20.000000".
            _value.text = currentValue.ToString("F6");
        }
    }
}
