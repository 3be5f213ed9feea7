/*
 * Serializable holder for a second group of saved values: a day counter and several progress
 * flags.
 */
using System;

/// <summary>
/// Второй пакет данных сохранения
/// </summary>
[Serializable]
public class SaveDataV2
{
    public int currentDay;
    public bool isNoMoreSuitcase;
    public bool isButtonKevilActive;
    public bool isFinalFirstPartCompleted;
    public bool isKevilFinishedPaint = false;
    public bool isFinalSecondPartCompleted;
}
