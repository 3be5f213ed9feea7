using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "GameItemsData", menuName = "MyGame/GameItemsData")]
public class GameItemsData : ScriptableObject
{
    /// <summary>
    /// One entry per item type; GameItemsDatabase keys them by itemType.
    /// </summary>
    public List<GameItem> items = new List<GameItem>();
}
