using UnityEngine;
using System;

namespace Assets.SimpleLocalization.Scripts
{
  [ExecuteInEditMode]
  public class LocalizationSync : MonoBehaviour
  {
    /// <summary>
    /// Spreadsheet id taken from the table URL.
    /// </summary>
    public string TableId;

    public Sheet[] Sheets;
    public UnityEngine.Object SaveFolder;

    /// <summary>
    /// {0} takes TableId and {1} a Sheet Id, giving a CSV export of that one sheet.
    /// </summary>
    private const string UrlPattern = "https://docs.google.com/spreadsheets/d/{0}/export?format=csv&gid={1}";
  }

  [Serializable]
  public class Sheet
  {
    public string Name;

    /// <summary>
    /// Sheet gid taken from the table URL.
    /// </summary>
    public long Id;

    public TextAsset TextAsset;
  }
}
