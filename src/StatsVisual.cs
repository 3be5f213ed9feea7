/*
 * Shows two stats as rows of box images, one row per stat.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatsVisual : MonoBehaviour
{
    [SerializeField] private Image[] _freshBoxes;
    [SerializeField] private Image[] _creativityBoxes;

    /// <summary>
    /// The value is clamped to the box count, all boxes are disabled, and then the first value
    /// boxes are enabled. For example, 3 with 5 boxes lights boxes 0 to 2, and 0 or a negative
    /// value lights none.
    /// </summary>
    private void SetStatVisual(int value, Image[] boxes)
    {
        if (value > boxes.Length)
        {
            value = boxes.Length;
        }

        for (int i = 0; i < boxes.Length; i++)
        {
            boxes[i].enabled = false;
        }

        for (int i = 0; i < value; i++)
        {
            boxes[i].enabled = true;
        }
    }

    public void UpdateStats(int fresh, int creativity)
    {
        SetStatVisual(fresh, _freshBoxes);
        SetStatVisual(creativity, _creativityBoxes);
    }
}
