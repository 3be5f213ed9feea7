/*
 * Serializable runtime copy of one miniature's config entry. The constructor copies each field
 * from a MiniatureData, and SetOpen sets the opened flag, which MiniaturesSystem reads and saves.
 */
using System;
using UnityEngine;

[Serializable]
public class Miniature
{
    public EMiniatureModelType miniatureModelType;
    public EMiniatureType groupType;
    public string name;
    public int level;
    public int openCost;
    public float sellCost;
    public bool isSelectedToPaint = false;
    public bool isOpened = false;

    /// <summary>
    /// Fields are copied one by one, so later changes to this object leave the source entry as it
    /// was.
    /// </summary>
    public Miniature(MiniatureData source)
    {
        miniatureModelType = source.miniatureModelType;
        groupType = source.groupType;
        name = source.name;
        level = source.level;
        openCost = source.openCost;
        sellCost = source.sellCost;
        isSelectedToPaint = source.isSelectedToPaint;
        isOpened = source.isOpened;
    }
    
    public void SetOpen()
    {
        isOpened = true;
    }
}
