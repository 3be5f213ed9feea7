/*
 * Shelf slot that, once given a model type and sprite, shows itself with that sprite and records
 * the type as occupied.
 */
using UnityEngine;

public class MiniatureShelfPlace : MonoBehaviour
{
    private SpriteRenderer _spriteRenderer;
    private EMiniatureModelType _modelType;

    public bool IsOcupied { get; private set; }
    public EMiniatureModelType ModelType => _modelType;

    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    public void PlaceMiniature(EMiniatureModelType miniatureModelType, Sprite sprite)
    {
        // Activating first also runs Awake on a slot that started inactive, so the renderer is
        // cached before the sprite is assigned.
        gameObject.SetActive(true);
        _spriteRenderer.sprite = sprite;
        _modelType = miniatureModelType;
        IsOcupied = true;
    }
}
