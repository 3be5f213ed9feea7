/*
 * Declares the game's shared enumerations for menus, miniatures, home items, languages, player
 * actions, moods, sleep and work phases, music tracks and directions. No member has an explicit
 * value, so each member's number is its position counting from zero. Reordering or inserting
 * members changes what any stored or serialized number refers to.
 */
using System.ComponentModel;


public enum EMenuTypes
{
    market,
    miniature,
    settings,
    info,
    opusMagnum
}

/// <summary>
/// After none at 0, models are grouped by type in four numbered variants each, and kevil comes
/// last.
/// </summary>
public enum EMiniatureModelType
{
    none,
    knight_Medieval1,
    knight_Medieval2,
    knight_Medieval3,
    knight_Medieval4,
    jedi_SpaceKnights1,
    jedi_SpaceKnights2,
    jedi_SpaceKnights3,
    jedi_SpaceKnights4,
    pudge_Fantasy1,
    pudge_Fantasy2,
    pudge_Fantasy3,
    pudge_Fantasy4,
    spaceMarine_TechnoWarrior1,
    spaceMarine_TechnoWarrior2,
    spaceMarine_TechnoWarrior3,
    spaceMarine_TechnoWarrior4,
    mech_Mech1,
    mech_Mech2,
    mech_Mech3,
    mech_Mech4,
    diablo_Monsters1,
    diablo_Monsters2,
    diablo_Monsters3, 
    diablo_Monsters4,
    kevil
}

public enum EMiniatureType
{
    knight,
    jedi,
    pudge,
    spaceMarine,
    mech,
    diablo,
    opusMagnum
}

public enum EHomeItem
{
    TV,
    Console,
    Armchair,
    Bed,
    DecorBedMat,
    Book_1,
    Book_2,
    Book_3,
    Book_4,
    Book_5,
    Table,
    Photo,
    Walls,
    DecorTVMat,
    Coffee,
    Any,
    Exit,
    Window,
    RoomCenter,
    Cat,
    Terminator,
    Katana,
    Warhammer,
    StarWars,
    Lamp_1,
    Lamp_2,
    Plant,
    Brush,
    Fish,
    Suitcase,
    Alarm,
    Computer
}

/// <summary>
/// Each language carries a three-letter ISO 639 code in a System.ComponentModel Description
/// attribute; English is value 0.
/// </summary>
public enum ELanguages
{
    [Description("eng")]
    English,
    [Description("zho")]
    Chinese,
    [Description("rus")]
    Russian,
    [Description("spa")]
    Spanish,
    [Description("pol")]
    Polish,
    [Description("ita")]
    Italian,
    [Description("por")]
    Portuguese,
    [Description("fra")]
    French,
    [Description("jpn")]
    Japan,
    [Description("tha")]
    Thai,
}

public enum SleepPhases
{
    none,
    start,
    idle,
    end,
    endDepression
}

public enum TvActivityTypes
{
    none,
    playGames,
    watchTV
}

public enum EWorkPhase
{
    none,
    boxStart,
    boxFinished,
    windowStart,
    windowFinished,
    tableStart,
    tableFinished,
    photoStart,
    photoFinished,
    photoInProgress
}

public enum EFoodType
{
    cheap,
    normal,
    great
}

public enum EPlayerAction
{
    none,
    sleep,
    work,
    eat,
    watchTv,
    any
}

public enum EAnyType
{
    none,
    chips,
    coffe,
    plant,
    pushups,
    read,
    smoke,
    warmup,
    any,
    think,
    suitcase,
    kevil
}

/// <summary>
/// none is 0, so a field of this type that is never assigned reads as none.
/// </summary>
public enum MoodPhase
{
    none,
    lazy,
    happy,
    halfHappy,
    halfUnhappy, 
    unhappy,
    burnout
}

/// <summary>
/// The three track enums hold 7, 12 and 12 entries; each name is its position plus one, so track_1
/// is value 0.
/// </summary>
public enum AmbientTrackListingEnum
{
    track_1,
    track_2,
    track_3,
    track_4,
    track_5,
    track_6,
    track_7
}
public enum BossaTrackListingEnum
{
    track_1,
    track_2,
    track_3,
    track_4,
    track_5,
    track_6,
    track_7,
    track_8,
    track_9,
    track_10,
    track_11,
    track_12
}
public enum LofiTrackListingEnum
{
    track_1,
    track_2,
    track_3,
    track_4,
    track_5,
    track_6,
    track_7,
    track_8,
    track_9,
    track_10,
    track_11,
    track_12
}

public enum EDirections
{
    up,
    down,
    left,
    right
}

public enum MusicGenreSoundId
{
    lofi, 
    softrock, 
    jazz
}
