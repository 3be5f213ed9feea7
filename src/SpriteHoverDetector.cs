/*
 * Each frame it converts the mouse position to world space with the main camera cached in Awake.
 * It then sets IsHover to whether that point lies inside this object's 2D collider.
 */
using UnityEngine;

public class SpriteHoverDetector : MonoBehaviour
{
    public bool IsHover { get; private set; } 

    private Collider2D _collider;
    private Camera _mainCam;

    private void Awake()
    {
        _collider = GetComponent<Collider2D>();
        _mainCam = Camera.main;
    }

    private void Update()
    {
        Vector2 mouseWorldPos = _mainCam.ScreenToWorldPoint(Input.mousePosition);
        IsHover = _collider.OverlapPoint(mouseWorldPos);
    }
}
