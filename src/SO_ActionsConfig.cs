/*
 * Lists actions, each with a start time of day given as an hour and a minute, edited as an array
 * in the inspector.
 */
using System;
using UnityEngine;

[CreateAssetMenu(fileName = "ActionsConfig", menuName = "MyGame/ActionsConfig")]
public class SO_ActionsConfig : ScriptableObject
{
    [SerializeField]
    private ActionConfig[] _actionConfigs;
    
    public ActionConfig[] ActionConfigs => _actionConfigs;
}

[Serializable]
public class ActionConfig
{
    [Tooltip("Тип действия.")]
    public EPlayerAction Action;
    
    /// <summary>
    /// Range only bounds the inspector field; values set from code are not clamped.
    /// </summary>
    [Tooltip("Час начала действия (0-23).")]
    [Range(0, 23)]
    public int Hour;

    [Tooltip("Минута начала действия (0-59).")]
    [Range(0, 59)]
    public int Minute;
}
