/*
 * Starts a dust effect each time the paint system reports a sold miniature, subscribing in Start
 * and unsubscribing in OnDestroy.
 */
using UnityEngine;

public class SellMiniatureDistController : MonoBehaviour
{
    [SerializeField] 
    private SpriteDropAndSquash _spriteDropAndSquash;

    private void Start()
    {
        MiniaturePaintSystem.Instance.OnMiniatureSold += ShowDust;
    }

    private void OnDestroy()
    {
        MiniaturePaintSystem.Instance.OnMiniatureSold -= ShowDust;
    }
    
    private void ShowDust()
    {
        _spriteDropAndSquash.StartDust();
    }
}
