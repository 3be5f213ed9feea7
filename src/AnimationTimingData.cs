using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds effective clip durations so code can wait for clips without reading the animator.
/// </summary>
[CreateAssetMenu(fileName = "AnimationTimingData", menuName = "Data/Animation Timing Data")]
public class AnimationTimingData : ScriptableObject
{
    public List<AnimationEntry> entries = new();
    public List<AnimationEntry> catEntries = new();
    /// <summary>
    /// An unknown name has no entry and gives 0, so the caller's wait ends at once.
    /// </summary>
    public float GetDuration(string animationName)
    {
        var result = entries.Find(x=> x.animationName == animationName);
        return result?.effectiveDuration ?? 0f;
    }
    
    /// <summary>
    /// Same lookup on the cat list; names must match entries exactly, case included.
    /// </summary>
    public float GetCatDuration(string animationName)
    {
        var result = catEntries.Find(x=> x.animationName == animationName);
        return result?.effectiveDuration ?? 0f;
    }
}
