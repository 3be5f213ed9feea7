/*
 * Raises OnActivated each time this object is enabled.
 */
using System;
using UnityEngine;

public class AlarmActivator : MonoBehaviour
{
    public event Action OnActivated;

    private void OnEnable()
    {
        OnActivated?.Invoke();
    }
}
