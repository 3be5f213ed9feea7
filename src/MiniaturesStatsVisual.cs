/*
 * Fills a miniature's stats panel: the sell price, the current and default work times in localized
 * hours, and the percentage saved between the two.
 */
using Assets.SimpleLocalization.Scripts;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class MiniaturesStatsVisual : MonoBehaviour
{
    [SerializeField] private string _localizationHour;
    [SerializeField] private float _alpha = 0.7f;
    [SerializeField] private Color _boxColor = Color.white;
    [SerializeField] private Image[] _timeBoxes;
    [SerializeField] private TextMeshProUGUI _sellPrice;
    [SerializeField] private TextMeshProUGUI _currentWorkTime;
    [SerializeField] private TextMeshProUGUI _defaultWorkTime;
    [SerializeField] private TextMeshProUGUI _bonus;
    
    /// <summary>
    /// Shows defaultBoxes boxes, with the first currentBoxes at full colour and the rest at _alpha;
    /// 5 and 3 give three solid and two faded. Invalid counts log an error and leave the boxes as
    /// they were.
    /// </summary>
    private void SetStatVisual(int defaultBoxes, int currentBoxes)
    {
        if (defaultBoxes > _timeBoxes.Length || currentBoxes > defaultBoxes)
        {
            Debug.LogError($"Incorrect values: defaultBoxes = {defaultBoxes}, currentBoxes = {currentBoxes}, _timeBoxes.Length = {_timeBoxes.Length}");
            return;    
        }

        for (int i = 0; i < _timeBoxes.Length; i++)
        {
            _timeBoxes[i].enabled = false;
            _timeBoxes[i].color = _boxColor;
        }
        
        for (int i = 0; i < defaultBoxes; i++)
        {
            _timeBoxes[i].enabled = true;
            
            Color color = _boxColor;
            
            if (i >= currentBoxes)
                color.a = _alpha;
            
            _timeBoxes[i].color = color;
        }
    }

    private void SetWorkTime(int defaultPaintTime, int modifiedPaintTime)
    {
        string localizedHour = LocalizationManager.Localize(_localizationHour);
        
        // Time units are divided by ten and rounded to hours. Default 120 and modified 90 give 12
        // and 9 hours. The bonus is computed from the rounded hours, so (12 − 9) / 12 shows 25
        // percent.
        int modifiedHours = Mathf.RoundToInt(modifiedPaintTime / 10f);
        int defaultHours = Mathf.RoundToInt(defaultPaintTime / 10f);
        int bonusPercent = Mathf.RoundToInt((defaultHours - modifiedHours) / (float)defaultHours * 100f);
        
        _currentWorkTime.text = $"{modifiedHours}{localizedHour}";
        _defaultWorkTime.text = $"{defaultHours}{localizedHour}";
        _bonus.text = $"-{bonusPercent}%";
    }

    /// <summary>
    /// packLevel is accepted but has no effect on the panel here.
    /// </summary>
    public void UpdateStats(int defaultPaintTime, int modifiedPaintTime, int price, int packLevel)
    {
        SetWorkTime(defaultPaintTime, modifiedPaintTime);
        _sellPrice.text = $"${price}";
    }
}
