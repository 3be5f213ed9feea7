/*
 * Lists, for each home item type, market tiers made of a sprite and a localization title key;
 * GameItemsDatabase picks a tier by using the item level as its index.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "MarketPreviews", menuName = "MyGame/MarketPreviews")]
public class SO_MarketPreviews : ScriptableObject
{
    public List<MarketPreview> marketPreviews = new List<MarketPreview>();
}

[System.Serializable]
public class MarketPreview
{
    public EHomeItem type;
    public Tier[] tiers;
}

[System.Serializable]
public class Tier
{
    public Sprite sprite;
    public string title;
}
