/*
 * Executable action system whose Execute method has an empty body and does nothing.
 */
using UnityEngine;

public class BuyingSystem : ActionSystem, IActionExecutable
{

    public void Execute()
    {

    }
}
