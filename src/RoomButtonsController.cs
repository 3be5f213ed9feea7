/*
 * Exposes a serialized array of hover notifiers for other code to read.
 */
using UnityEngine;

public class RoomButtonsController : MonoBehaviour
{
    [SerializeField] private HoverEventNotifier[] _hoverEventNotifiers;

    public HoverEventNotifier[] HoverEventNotifiers => _hoverEventNotifiers;
}
