/*
 * Holds one idle clip's settings for AnimationMixer and its run-time state: the clip is usable
 * only while fresh is at or below limitFresh, it carries a chance set from normalised weights, and
 * a play counter is compared with maxRepeatTimes.
 */
using System;

[Serializable]
public class RandomAnimation
{
    public string name;
    public float weight;
    public float limitFresh;
    public int maxRepeatTimes;
    public bool canPaint;

    private int _counter;
    private float _chance;
    private bool _canUse;
    public bool CanUse => _canUse;

    public void UpdateFresh(float fresh)
    {
        _canUse = fresh <= limitFresh;
    }

    public bool IsLimitReached()
    {
        return _counter >= maxRepeatTimes;
    }

    public void IncrementCounter()
    {
        _counter++;
    }

    public void ResetLimit()
    {
        _counter = 0;
    }

    public void SetChance(float chance)
    {
        _chance = chance;
    }

    public float GetChance()
    {
        return _chance;
    }
}
