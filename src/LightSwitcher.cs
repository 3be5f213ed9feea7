/*
 * Switches a Light2D on when WorkActionSystem reports sitting down at the table and off on any of
 * its three stand-up events. It subscribes in Start and unsubscribes in OnDestroy.
 */
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class LightSwitcher : MonoBehaviour
{
    [SerializeField] private Light2D _light2D;

    private void Start()
    {
        ActionController.Instance.WorkActionSystem.OnTableSitDown += TurnOnHandler;
        ActionController.Instance.WorkActionSystem.OnTableStandUp += TurnOffHandler;
        // All stand-up variants share one handler, so the light goes off however the table is
        // left.
        ActionController.Instance.WorkActionSystem.OnTableStandUpBurnOut += TurnOffHandler;
        ActionController.Instance.WorkActionSystem.OnTableStandUpWithMini += TurnOffHandler;
    }

    private void OnDestroy()
    {
        ActionController.Instance.WorkActionSystem.OnTableSitDown -= TurnOnHandler;
        ActionController.Instance.WorkActionSystem.OnTableStandUp -= TurnOffHandler;
        ActionController.Instance.WorkActionSystem.OnTableStandUpBurnOut -= TurnOffHandler;
        ActionController.Instance.WorkActionSystem.OnTableStandUpWithMini -= TurnOffHandler;
    }

    private void TurnOnHandler()
    {
        _light2D.enabled = true;
    }

    private void TurnOffHandler()
    {
        _light2D.enabled = false;
    }
}
