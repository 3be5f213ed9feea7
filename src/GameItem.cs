/*
 * Serializable record of one home item: level, cost weight, creativity and rest values with
 * multipliers.
 */
using System;

[Serializable]
public class GameItem
{
    public EHomeItem itemType;
    public bool starting;
    public int level;
    public int costWeight;
    public float multiplyCost;
    public int creativity;
    public float multiplyCreativity;
    public float rest;
    public float multiplyRest;
}
