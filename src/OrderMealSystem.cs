/*
 * Executable action system; its async Execute has an empty body and returns immediately.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

public class OrderMealSystem : ActionSystem, IActionExecutable
{

    public async void Execute()
    {
    }
}
