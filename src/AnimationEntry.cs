/*
 * Serializable record pairing an animation name with its effective duration.
 */
using System;

[Serializable]
public class AnimationEntry
{
    public string animationName;
    public float effectiveDuration;
}
