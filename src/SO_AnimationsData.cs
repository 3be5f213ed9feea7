/*
 * Groups animation entries by player activity, such as watching TV from the floor or either
 * armchair, sleeping, the work stations, thinking, and small actions like chips, coffee or
 * push-ups. Each entry pairs a clip with a speed factor and reports its Length as the clip length
 * times that factor.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "AnimationsData", menuName = "MyGame/AnimationsData")]
public class SO_AnimationsData : ScriptableObject
{
    [Header("WatchTV floor")]
    [SerializeField] public Animation tvStartFloor;
    [SerializeField] public Animation tvEndFloor;
    [SerializeField] public Animation tvClickFloor;
    [SerializeField] public Animation tvGamepadShowFloor;
    [SerializeField] public Animation tvGamepadHideFloor;

    [Header("WatchTV blue armchair")]
    [SerializeField] public Animation tvStartBlueArmchair;
    [SerializeField] public Animation tvEndBlueArmchair;
    [SerializeField] public Animation tvClickBlueArmchair;
    [SerializeField] public Animation tvGamepadShowBlueArmchair;
    [SerializeField] public Animation tvGamepadHideBlueArmchair;

    [Header("WatchTV read armchair")]
    [SerializeField] public Animation tvStartRedArmchair;
    [SerializeField] public Animation tvEndRedArmchair;
    [SerializeField] public Animation tvClickRedArmchair;
    [SerializeField] public Animation tvGamepadShowRedArmchair;
    [SerializeField] public Animation tvGamepadHideRedArmchair;

    [Header("Sleep")]
    [SerializeField] public Animation sofaSleepLayDown;
    [SerializeField] public Animation sofaSleepWakeUp;

    [Header("Work window")]
    [SerializeField] public Animation workWindowStart;
    [SerializeField] public Animation workWindowEnd;
    [SerializeField] public Animation workWindowIdle;

    [Header("Work box")]
    [SerializeField] public Animation workBox;

    [Header("Work table")]
    [SerializeField] public Animation workTableSitDown;
    [SerializeField] public Animation workTableStandUp;
    [SerializeField] public Animation workTableTakeBrush;
    [SerializeField] public Animation workTablePlaceMiniOnTable;
    [SerializeField] public Animation workTableStandUpWithMini;
    [SerializeField] public Animation workTableFinishPaintingMini;

    [Header("Work photo")]
    [SerializeField] public Animation workPhotoPutDownMini;
    [SerializeField] public Animation workPhotoTakePhoto;

    [Header("Any")]
    [SerializeField] public Animation anyThinkStart;

    [Header("Any actions")]
    [SerializeField] public Animation _chipsStartDuration;
    [SerializeField] public Animation _chipsEatDuration;
    [SerializeField] public Animation _chipsChewIdleDuration;
    [SerializeField] public Animation _chipsEndDuration;
    [SerializeField] public Animation _coffeStartDuration;
    [SerializeField] public Animation _coffeDrinkDuration;
    [SerializeField] public Animation _coffeIdleDuration;
    [SerializeField] public Animation _coffeEndDuration;
    [SerializeField] public Animation _pushupsStartDuration;
    [SerializeField] public Animation _pushupsIdleDuration;
    [SerializeField] public Animation _pushupsEndDuration;
    [SerializeField] public Animation _plantStartDuration;
    [SerializeField] public Animation _plantIdleDuration;
    [SerializeField] public Animation _plantEndDuration;
    [SerializeField] public Animation _readStartDuration;
    [SerializeField] public Animation _readNextPageDuration;
    [SerializeField] public Animation _readIdleDuration;
    [SerializeField] public Animation _readEndDuration;
    [SerializeField] public Animation _smokeStartDuration;
    [SerializeField] public Animation _smokeSmokeDuration;
    [SerializeField] public Animation _smokeIdleDuration;
    [SerializeField] public Animation _smokeEndDuration;
    [SerializeField] public Animation _warmupIdleDuration;
    [SerializeField] public Animation _warmupEndDuration;
}

/// <summary>
/// In this global-namespace code, Animation names this struct and not UnityEngine's Animation
/// component, because types in the enclosing namespace are found before those brought in by a using
/// directive. Since it is a struct, each field holds its own copy.
/// </summary>
[Serializable]
public struct Animation
{
    [SerializeField]
    private AnimationClip _clip;
    [SerializeField] 
    private float _speed;

    /// <summary>
    /// Multiplies rather than divides, so a 1.5 s clip with speed 2 reports 3 s. A default entry
    /// with speed 0 reports 0, and an unassigned clip makes Length throw.
    /// </summary>
    public float Length => _clip.length * _speed;
}
