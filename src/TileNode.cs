using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// Представляет отдельный изометрический тайл-объект в сцене {TilemapToObjects}.
/// </summary>
public class TileNode : MonoBehaviour
{
    public Vector2Int gridPosition;

    private bool _isBlocked;

    private SpriteRenderer _spriteRenderer;

    private static readonly Color _defaultColor = Color.white;
    private static readonly Color _blockedColor = Color.red;
    private static readonly Color _pathColor = Color.green;
    /// <summary>
    /// A light green so hover stays distinct from the green path colour.
    /// </summary>
    private static readonly Color _hoverColor = new Color(0.7f,1f,0.7f); // Светло-зеленый при наведении

    /// <summary>
    /// Search state written by TilemapPathfinding; only meaningful during or right after a search.
    /// </summary>
    public int gCost;
    public int hCost; // евристика,прогнозируемая стоимость пути от текущего узла до цели.
    // Total cost F(n) = H(n) + G(n)
    // G(n) – это стоимость пути от начального узла до текущего.
    // H(n) – это прогнозируемая стоимость пути от текущего узла до цели
    // F(n) – это полная оценка стоимости пути через текущий узел.
    [HideInInspector]
    public TileNode parent;

    public int FCost => gCost + hCost;

    public bool IsBlocked
    {
        get => _isBlocked;
        // Every change repaints the tile, wiping any path or hover colour.
        set
        {
            _isBlocked = value;
            UpdateColor();
        }
    }
    private void Awake()
    {
        _spriteRenderer = GetComponent<SpriteRenderer>();
        UpdateColor();
    }
    public void Initialize(Vector2Int gridPos) => gridPosition = gridPos;

    /// <summary>
    /// Обновляет цвет тайла: красный, если тайл заблокирован, иначе цвет по умолчанию.
    /// </summary>
    private void UpdateColor()
    {
        if (_isBlocked)
        {
            _spriteRenderer.color = _blockedColor;
        }
        else
        { 
            _spriteRenderer.color = _defaultColor;
        }
    }
    /// <summary>
    /// Вызовет при клике для обозначения пути.
    /// </summary>
    public void SetAsPath()
    {
        // Blocked tiles always stay red; every colour setter here checks this first.
        if(!_isBlocked)
            _spriteRenderer.color = _pathColor;
    }

    /// <summary>
    /// Вызовет при наведении на тайл.
    /// </summary>
    /// <param name="isHovered"></param>
    public void SetHovered(bool isHovered)
    {
        if(!_isBlocked)
            _spriteRenderer.color = isHovered ? _hoverColor : _defaultColor;
    }
    
    /// <summary>
    /// Вызовет при снятии выделения с тайла.
    /// </summary>
    public void ResetToDefault()
    {
        if(!_isBlocked)
            _spriteRenderer.color = _defaultColor;
    }
}
