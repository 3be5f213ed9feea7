/*
 * Empty base class whose virtual Init subclasses can override.
 */
using UnityEngine;

public class UiIniter : MonoBehaviour
{
    public virtual void Init()
    {
    }
}
