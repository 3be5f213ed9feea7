/*
 * Serializable structs that pair a shelf slot with its miniature model, and a mood phase with a
 * sprite and a Vector2 range.
 */
using System;
using UnityEngine;

[Serializable]
public struct ShelfPlace
{
    public EMiniatureModelType miniatureType;
    public bool isOcupied;
}

[Serializable]
public struct Condition
{
    public Sprite sprite;
    public Vector2 range;
    public MoodPhase moodPhase;
}
