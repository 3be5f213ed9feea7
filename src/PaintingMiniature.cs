/*
 * Tracks the painting progress of one miniature, with JSON-serialized private-set properties so
 * saved state can be restored. The constructor stores the base paint time and derives the target
 * and remaining time from it. Paint adds elapsed time and recomputes remaining time, percent and
 * the finished flag. UpdateModifiedTimeToPaint changes only the target time.
 */
using System;

using Newtonsoft.Json;


[Serializable]
public class PaintingMiniature
{
    [JsonProperty] public EMiniatureModelType MiniatureModelType { get; private set; }
    [JsonProperty] public int Level { get; private set; }
    [JsonProperty] public float BuyCostWeight { get; private set; }
    [JsonProperty] public float SellCostWeight { get; private set; }
    [JsonProperty] public int CreativityIfSave { get; private set; }
    [JsonProperty] public float DefaultTimeToPaint { get; private set; }
    [JsonProperty] public float ReadyPercent { get; private set; }
    [JsonProperty] public float ModifiedTimeToCompletePaint { get; private set; }
    [JsonProperty] public float RemainTimeToCompletePaint { get; private set; }
    [JsonProperty] public bool IsInitialized { get; private set; }
    [JsonProperty] public bool IsFinished { get; private set; }
    [JsonProperty] public float CurrentPaintTime { get; private set; }

    public PaintingMiniature(
        EMiniatureModelType miniatureModelType,
        int level,
        float sellCostWeight,
        int creativityIfSave,
        float defaultSpeed)
    {
        MiniatureModelType = miniatureModelType;
        Level = level;
        SellCostWeight = sellCostWeight;
        CreativityIfSave = creativityIfSave;
        DefaultTimeToPaint = defaultSpeed;

        IsInitialized = true;

        UpdateTimeToPaint();
    }

    private void UpdateTimeToPaint()
    {
        ModifiedTimeToCompletePaint = DefaultTimeToPaint;
        
        UpdateRemainTime();
    }

    private void UpdateRemainTime()
    {
        RemainTimeToCompletePaint = ModifiedTimeToCompletePaint - CurrentPaintTime;
    }

    private void UpdatePercent()
    {
        // Example: 30 of 60 seconds painted gives 50 percent, and the miniature is finished once
        // painted time reaches the target.
        ReadyPercent = CurrentPaintTime / ModifiedTimeToCompletePaint * 100;

        IsFinished = CurrentPaintTime >= ModifiedTimeToCompletePaint;
    }

    public void Paint(float time)
    {
        CurrentPaintTime += time;

        UpdateRemainTime();
        UpdatePercent();
    }

    public void UpdateModifiedTimeToPaint(int value)
    {
        // Keeps progress short of completion. With 50 seconds painted and a new target of 40,
        // 50/40 = 1.25 > 0.99, so the target becomes 50/0.99 ≈ 50.5 and progress reads 99 percent.
        if (CurrentPaintTime / value > 0.99f)
        {
            ModifiedTimeToCompletePaint = CurrentPaintTime / 0.99f;

            return;
        }

        // Remaining time, percent and the finished flag change only on the next Paint call.
        ModifiedTimeToCompletePaint = value;
    }
}
