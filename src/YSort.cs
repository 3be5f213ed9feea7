/*
 * Each late update sets the sprite's sorting order from its parent's local y, so lower objects
 * draw in front. For example, base 100, multiplier 10 and y 2.35 give 100 - 23 = 77, because the
 * cast truncates toward zero.
 */
using UnityEngine;

public class YSort : MonoBehaviour
{
    [SerializeField] private int _sortingOrderBase;
    [SerializeField] private float _multiplier = 1f;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Transform _transformParent;
    public int _currentSortingOrder;
    
    private void LateUpdate()
    {
        _spriteRenderer.sortingOrder = _sortingOrderBase - (int)(_transformParent.localPosition.y * _multiplier);
        _currentSortingOrder = _spriteRenderer.sortingOrder;
    }
}
