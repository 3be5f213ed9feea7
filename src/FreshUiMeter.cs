/*
 * Fill bar that turns the fill colour green when a value rises and red when it falls compared with
 * the previous value.
 */
using UnityEngine;

public class FreshUiMeter : FillupUi
{
    /// <summary>
    /// Starts at 0, so the first positive value is coloured as a rise.
    /// </summary>
    private float _currentValue;

    [SerializeField]
    private Color _up = Color.green;

    [SerializeField]
    private Color _down = Color.red;

    public override void SetValue(float maxValue, float newValue)
    {
        // The old value is compared before it is replaced at the end of the method.
        SetColor(_currentValue, newValue);

        base.SetValue(maxValue, newValue);

        _currentValue = newValue;
    }

    private void SetColor(float previousValue, float newValue)
    {
        // An equal value leaves the colour as it was.
        if (previousValue < newValue)
        {
            _fillImage.color = _up;
        }
        else if (previousValue > newValue)
        {
            _fillImage.color = _down;
        }
    }
}
