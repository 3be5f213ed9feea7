/*
 * While enabled, keeps the tooltip zone active and shows the outline on hover through
 * SimpleHoverTooltip events. Disabling unsubscribes and deactivates the zone.
 */
using UnityEngine;

public class SuitcaseTooltipActivator : MonoBehaviour
{
    [SerializeField] private SimpleHoverTooltip _hover;
    [SerializeField] private GameObject _tooltipZone;
    [SerializeField] private GameObject _outline;

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps handlers from stacking across enable
    /// cycles.
    /// </summary>
    private void OnEnable()
    {
        _hover.OnPointerEnterShow += ShowHandler;
        _hover.OnPointerExitShow += HideHandler;
        _tooltipZone.SetActive(true);
    }

    private void OnDisable()
    {
        _hover.OnPointerEnterShow -= ShowHandler;
        _hover.OnPointerExitShow -= HideHandler;
        _tooltipZone.SetActive(false);
    }

    private void ShowHandler() => _outline.SetActive(true);
    private void HideHandler() => _outline.SetActive(false);
}
