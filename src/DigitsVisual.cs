/*
 * Shows a non-negative integer in a row of sprite slots, one digit per slot from the most
 * significant, and hides unused slots. Each change plays a DOTween sequence that slides every new
 * digit into place from above or below. When the sequence completes, every slot snaps to its final
 * sprite and position.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;

public class DigitsVisual : MonoBehaviour
{
    [SerializeField]
    private DigitsProvider digitsProvider;

    /// <summary>
    /// Slot i shows the i-th digit from the left; the slot count also caps the largest value shown.
    /// </summary>
    [SerializeField]
    private List<SpriteRenderer> digitSlots;
    [Header("Animation Settings")]
    [SerializeField]
    private float animationDuration = 0.1f;
    [SerializeField]
    private float digitOffset = 0.5f;
    [SerializeField]
    private Ease ease = Ease.OutCubic;
    private int _currentValue = 0;
    /// <summary>
    /// Rest positions captured in Awake; each animation starts offset from these and ends on them.
    /// </summary>
    private List<Vector3> _originalPositions;
    private Sequence _sequence;

    private void Awake()
    {
        _originalPositions = new List<Vector3>(digitSlots.Count);
        foreach (var slot in digitSlots)
        {
            _originalPositions.Add(slot.transform.localPosition);
        }
        UpdateSlotsForValue(_currentValue);
    }

    public void Show(int number)
    {
        // With 3 slots the maximum is 999; larger input is clamped to it and negatives become 0.
        int maxValue = (int)Mathf.Pow(10, digitSlots.Count) - 1;
        number = Mathf.Clamp(number, 0, maxValue);

        int[] oldDigits = GetDigitsArray(_currentValue);
        int[] newDigits = GetDigitsArray(number);

        // Stops the previous change first, so its OnComplete cannot overwrite this value.
        _sequence?.Kill();
        var sequence = _sequence = DOTween.Sequence();

        for (int i = 0; i < digitSlots.Count; i++)
        {
            var slot = digitSlots[i];
            var pos = _originalPositions[i];

            if (i < newDigits.Length)
            {
                float startY;
                var newDigit = newDigits[i];
                // -1 marks a slot that had no digit in the old value.
                var oldDigit = i < oldDigits.Length ? oldDigits[i] : -1;

                if (i >= oldDigits.Length)
                {
                    // A slot gained when the number got longer takes its direction from comparing
                    // the whole values.
                    startY = _currentValue < number ? digitOffset : -digitOffset;
                }
                else
                {
                    // A growing digit slides in from above and a shrinking one from below: for 47
                    // to 52, slot 0 (4 to 5) starts above and slot 1 (7 to 2) starts below.
                    startY = newDigit > oldDigit ? digitOffset : -digitOffset;
                }

                sequence.AppendCallback(() =>
                {
                    slot.gameObject.SetActive(true);
                    slot.sprite = digitsProvider.Digits[newDigit];
                    slot.transform.localPosition = pos + Vector3.up * startY;
                });

                // Appended, so slots animate one after another, each taking animationDuration.
                sequence.Append(slot.transform
                    .DOLocalMove(pos, animationDuration)
                    .SetEase(ease));
            }
            else
            {
                // A copy of i is captured, since the lambda runs later when the loop variable has
                // moved on.
                int index = i;
                sequence.AppendCallback(() =>
                {
                    digitSlots[index].gameObject.SetActive(false);
                });
            }
        }

        sequence.OnComplete(() =>
        {
            UpdateSlotsForValue(number);
        });

        sequence.Play();
        // Set at once, so a call made mid-animation compares against this target value.
        _currentValue = number;
    }

    private void UpdateSlotsForValue(int value)
    {
        int[] digits = GetDigitsArray(value);

        for (int i = 0; i < digitSlots.Count; i++)
        {
            var slot = digitSlots[i];
            if (i < digits.Length)
            {
                slot.gameObject.SetActive(true);
                slot.sprite = digitsProvider.Digits[digits[i]];
                slot.transform.localPosition = _originalPositions[i];
            }
            else
            {
                slot.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Returns digits most significant first: 305 gives 3, 0, 5, and 0 gives a single 0.
    /// </summary>
    private int[] GetDigitsArray(int value)
    {
        if (value == 0)
            return new int[] { 0 };

        List<int> digits = new List<int>();
        while (value > 0)
        {
            digits.Insert(0, value % 10);
            value /= 10;
        }

        return digits.ToArray();
    }
}
