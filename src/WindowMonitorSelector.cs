/*
 * Overrides Init with an empty body, so base.Init() never runs for this panel.
 */
using UnityEngine;

public class WindowMonitorSelector : PannelUiController
{
    public override void Init()
    {
      
    }
}
