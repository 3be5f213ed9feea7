/*
 * Places or removes a room object in the scene. Place blocks its tiles through the optional corner
 * blocker, marks it placed, and activates it and its action spot. Remove undoes the blocking and
 * deactivates it, and does nothing when not placed. Start places it when flagged, and disabling
 * hides the action spot.
 */
using System.Collections.Generic;

using UnityEngine;


public class RoomObject : MonoBehaviour
{
    [SerializeField]
    private bool _isPlacedOnStart;

    [SerializeField]
    private BlockingObjectByCorners _blockingObjectByCorners;
    [SerializeField]
    private AnyActionPlace _anyActionPlace;

    public bool IsPlaced { get; private set; }

    private void Start()
    {
        if (_isPlacedOnStart)
        {
            Place();
        }
    }

    private void OnDisable()
    {
        _anyActionPlace?.gameObject.SetActive(false);
    }

    public void Place(bool forcePlaced = false)
    {
        if (_blockingObjectByCorners != null)
        {
            _blockingObjectByCorners.Place();
        }

        IsPlaced = true;

        gameObject.SetActive(true);

        _anyActionPlace?.gameObject.SetActive(true);
    }

    public void Remove()
    {
        if(IsPlaced == false)
        {
            return;
        }

        if (_blockingObjectByCorners != null)
        {
            _blockingObjectByCorners.Remove();
        }

        IsPlaced = false;

        gameObject.SetActive(false);
    }
}
