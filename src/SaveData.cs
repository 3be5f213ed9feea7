/*
 * Plain serializable container of game progress: money and stats, purchased items, miniature
 * painting state, counters and rest modifiers.
 */
using System;
using System.Collections.Generic;
/// <summary>
/// Данные сохранений
/// </summary>
[Serializable]
public class SaveData
{
    public int money;
    public int creativity;
    public float fresh;
    public int currentDay;
    /// <summary>
    /// Maps each purchased item type to an int, with one entry per type because keys are unique.
    /// </summary>
    public Dictionary<EHomeItem, int> purchaisedItems;
    public List<ShelfPlace> shelfPlaces;
    public List<SavedMiniature> savedMiniatures;
    public bool isForcedWork;
    public List<EMiniatureModelType> opendMiniatures;
    public EMiniatureModelType selectedToPaint;
    public PaintingMiniature currentMiniatureAtWork;
    public bool isMiniatureInProgress;
    public EWorkPhase paintPhase;
    public bool shouldWePlayStartAnimationForPaint;
    public bool isPainting;

    /// <summary>
    /// Separate from creativity above; PlayerStatsSystem reads and writes a field of this name on
    /// SaveSystem.Data.
    /// </summary>
    public int overallCreativity;
    public int paintedMiniaturesCounter;
    public int burnoutCounter;
    public int tutorialCounter; // № текущей обучающей подсказки

    public HashSet<EMiniatureModelType> paintedMiniatures;
    
    public float coffeRestModificator;
    public List<int> notifierCreativityList;
    public bool isNoMoreSmoke;
    public float fishRestModificator;
    public float catRestModificator;
    public float tvTimer;
}
