using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
/// <summary>
/// Система поиска пути для изометрических тайлов.
/// Использует алгоритм A* для нахождения кратчайшего маршрута.
/// Работает с {TileNode}, преобразует мировые координаты в сеточные.
/// </summary>
public class TilemapPathfinding : MonoBehaviour
{
    /// <summary>
    /// Filled by the "Fill Tile Nodes" context menu; every lookup below is a linear scan of this
    /// list, so each Find costs O(n) per call.
    /// </summary>
    [SerializeField]
    private List<TileNode> _tileNodes = new();

    [SerializeField]
    private Transform _tileParent;
    /// <summary>
    /// Straight and diagonal costs keep a 10:14 ratio so integer costs approximate 1 and the square
    /// root of 2.
    /// </summary>
    [SerializeField]
    private int MOVE_COST_STRAIGHT = 10;

    [SerializeField]
    private int MOVE_COST_DIAGONAL = 14;

    /// <summary>
    /// Added to a step whose direction differs from the step that reached the current node, so
    /// routes with fewer turns win ties.
    /// </summary>
    [SerializeField]
    private int TURN_PENALTY = 8;

    public static TilemapPathfinding Instance { get; private set; }

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // Only the first instance survives; a second one destroys its whole GameObject, not just
        // this component.
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }
    /// <summary>
    /// Находит тайлы среди дочерних объектов и заполняет ими список тайлов.
    /// </summary>
    [ContextMenu("Fill Tile Nodes")]
    public void FillTileNodes()
    {
        _tileNodes.Clear();
        _tileNodes.AddRange(_tileParent.GetComponentsInChildren<TileNode>());
    }
    /// <summary>
    /// Возвращает список всех узлов.
    /// </summary>
    public List<TileNode> GetAllNodes() => _tileNodes;

    /// <summary>
    /// Возвращает узел на заданной позиции сетки.
    /// </summary>
    /// <param name="gridPosition"></param>
    /// <returns></returns>
    public TileNode GetNodeAt(Vector2Int gridPosition) =>
        _tileNodes.Find(node => node.gridPosition == gridPosition);
    
    /// <summary>
    /// Преобразует мировую позицию в сеточную.
    /// </summary>
    /// <param name="worldPosition"></param>
    /// <returns></returns>
    public Vector2Int WorldToGrid(Vector3 worldPosition)
    {
        // Throws on an empty list. Returns the grid position of the nearest node even when the
        // world point lies far outside the room.
        TileNode closestNode = _tileNodes[0];
        float minDistance = float.MaxValue;

        foreach (var node in _tileNodes)          
        {
            if (node == null) continue;
            var distance = Vector3.Distance(node.transform.position, worldPosition);
            if (distance < minDistance)
            {
                minDistance = distance;
                closestNode = node;
            }
        }
        return closestNode.gridPosition;
    }
    /// <summary>
    /// Преобразует сеточную позицию в мировую.
    /// </summary>
    /// <param name="gridPosition"></param>
    public Vector3 GridToWorld(Vector2Int gridPosition)
    {
        var node = GetNodeAt(gridPosition);
        // An unknown grid position maps to the world origin rather than failing.
        return node? node.transform.position : Vector3.zero;
    }
    
    /// <summary>
    /// Находит путь от одного узла до другого используя алгоритм A*.
    /// </summary>
    /// <param name="startNode"></param>
    /// <param name="targetNode"></param>
    /// <returns></returns>
    public List<TileNode> FindPath(TileNode startNode, TileNode targetNode)
    {
        // Returns null when either node is not registered, so callers must handle a null path.
        if (!_tileNodes.Contains(startNode) || !_tileNodes.Contains(targetNode))
            return null;

        // A blocked start is swapped for the nearest open node, and the real start is put back at
        // the head of the result so the walker still leaves from its actual tile.
        if (startNode.IsBlocked)
        {
            // Find nearest unblocked node instead
            var alternativeStart = FindNearestUnblockedNode(startNode);
            if (alternativeStart == null) return null;
            
            var alternativePath = FindPath(alternativeStart, targetNode);
            if (alternativePath != null)
                alternativePath.Insert(0, startNode);
            return alternativePath;
        }

        List<TileNode> openSet = new List<TileNode> { startNode };
        HashSet<TileNode> closedSet = new();

        // Costs and parent links live on the shared TileNode objects, so they are reset before
        // every search.
        foreach (var node in _tileNodes)
        {
            node.gCost = int.MaxValue;
            node.parent = null;
        }

        startNode.gCost = 0;
        startNode.hCost = GetDistance(startNode, targetNode);
        
        while (openSet.Count > 0)
        {
            // Находим узел с наименьшей стоимостью f(n)
            TileNode current = openSet[0];
            for (int i = 1; i < openSet.Count; i++)
            {
                // Ties on F are broken by the smaller H, favouring nodes closer to the target.
                if (openSet[i].FCost < current.FCost || 
                   (openSet[i].FCost == current.FCost && openSet[i].hCost < current.hCost))
                {
                    current = openSet[i];
                }
            }

            openSet.Remove(current);
            closedSet.Add(current);
            
            // The returned path excludes the start node and ends at the target; start equal to
            // target gives an empty list.
            if (current == targetNode)
                return RetracePath(startNode, targetNode);
            // Проверяем соседей
            foreach (var neighbor in GetNeighbors(current))
            {
                if (closedSet.Contains(neighbor) || neighbor.IsBlocked)
                    continue;

                int newGCost = current.gCost + GetMovementCost(current, neighbor);
                
                if (newGCost < neighbor.gCost)
                {
                    neighbor.gCost = newGCost;
                    neighbor.hCost = GetDistance(neighbor, targetNode);
                    neighbor.parent = current;

                    if (!openSet.Contains(neighbor))
                        openSet.Add(neighbor);
                }
            }
        }
        // No route exists: every reachable node was closed without meeting the target.
        return null;
    }
    
    private TileNode FindNearestUnblockedNode(TileNode fromNode)
    {
        float minDistance = float.MaxValue;
        TileNode nearest = null;
        
        foreach (var node in _tileNodes)
        {
            if (!node.IsBlocked)
            {
                // Compared in 2D, so the z of the tile positions is ignored.
                float distance = Vector2.Distance(
                    fromNode.transform.position, 
                    node.transform.position);
                    
                if (distance < minDistance)
                {
                    minDistance = distance;
                    nearest = node;
                }
            }
        }
        
        return nearest;
    }
    
    /// <summary>
    /// Воссоздает путь от конечного узла до начального, используя родительские связи.
    /// </summary>
    /// <param name="startNode"></param>
    /// <param name="endNode"></param>
    /// <returns></returns>
    private List<TileNode> RetracePath(TileNode startNode, TileNode endNode)
    {
        List<TileNode> path = new();
        TileNode currentNode = endNode;
        // Walks parent links back to the start; relies on the search having set a parent chain
        // that reaches startNode.
        while (currentNode != startNode)
        {
            path.Add(currentNode);
            currentNode = currentNode.parent;
        }
        path.Reverse();
        return path;
    }
    
    /// <summary>
    /// Возвращает список соседних узлов.
    /// </summary>
    /// <param name="node"></param>
    /// <returns></returns>
    private List<TileNode> GetNeighbors(TileNode node)
    {
        List<TileNode> neighbors = new();
        
        // Проверяем 8 направлений
        Vector2Int[] neighborDirections = 
        {
            Vector2Int.up, 
            Vector2Int.down, 
            Vector2Int.left, 
            Vector2Int.right,
            new Vector2Int(-1, 1),  // верх-лево
            new Vector2Int(1, 1),   // верх-право
            new Vector2Int(-1, -1), // низ-лево
            new Vector2Int(1, -1)   // низ-право
        };
        
        foreach (var direction in neighborDirections)
        {
            Vector2Int neighborPos = node.gridPosition + direction;
            var neighbor = _tileNodes.Find(x => x.gridPosition == neighborPos);
            
            if (neighbor != null)
            {
                // Добавляем диагональный сосед только если можем по нему пройти
                if (!IsDiagonal(node, neighbor) || CanMoveDiagonally(node, neighbor))
                {
                    neighbors.Add(neighbor);
                }
            }
        }
        
        return neighbors;
    }
    
    /// <summary>
    /// Возвращает расстояние до конечного узла (для A* эвристики).
    /// </summary>
    private int GetDistance(TileNode a, TileNode b)
    {
        // Octile distance: for dx 3, dy 1 it gives 14*1 + 10*2 = 34.
        int dstX = Mathf.Abs(a.gridPosition.x - b.gridPosition.x);
        int dstY = Mathf.Abs(a.gridPosition.y - b.gridPosition.y);
        
        int diagonal = Mathf.Min(dstX, dstY);
        int straight = Mathf.Abs(dstX - dstY);
        
        return MOVE_COST_DIAGONAL * diagonal + MOVE_COST_STRAIGHT * straight;
    }
    
    /// <summary>
    /// Возвращает стоимость перемещения между узлами, высчитывает дополнительную стоимость за повороты.
    /// </summary>
    /// <param name="current"></param>
    /// <param name="neighbor"></param>
    private int GetMovementCost(TileNode current, TileNode neighbor)
    {
        int baseCost = IsDiagonal(current, neighbor) ? MOVE_COST_DIAGONAL : MOVE_COST_STRAIGHT;
        
        // Add turn penalty if changing direction
        if (current.parent != null)
        {
            // Directions are raw grid offsets, so straight to diagonal, or one diagonal to
            // another, both count as a turn.
            Vector2Int currentDir = current.gridPosition - current.parent.gridPosition;
            Vector2Int newDir = neighbor.gridPosition - current.gridPosition;
            
            if (newDir != currentDir)
            {
                baseCost += TURN_PENALTY;
            }
        }
        
        return baseCost;
    }
    
    /// <summary>
    /// Проверяет, являются ли узлы диагональными.
    /// </summary>
    private bool IsDiagonal(TileNode a, TileNode b)
    {
        return Mathf.Abs(a.gridPosition.x - b.gridPosition.x) == 1 && 
               Mathf.Abs(a.gridPosition.y - b.gridPosition.y) == 1;
    }
    
    /// <summary>
    /// Проверяет, можно ли идти по диагональному направлению.
    /// </summary>
    private bool CanMoveDiagonally(TileNode current, TileNode neighbor)
    {
        Vector2Int dir = neighbor.gridPosition - current.gridPosition;
        // The two orthogonal tiles that a diagonal step cuts past; missing tiles count as open.
        Vector2Int side1 = new Vector2Int(current.gridPosition.x, current.gridPosition.y + dir.y);
        Vector2Int side2 = new Vector2Int(current.gridPosition.x + dir.x, current.gridPosition.y);
        
        var node1 = _tileNodes.Find(x => x.gridPosition == side1);
        var node2 = _tileNodes.Find(x => x.gridPosition == side2);
        
        return (node1 == null || !node1.IsBlocked) && 
               (node2 == null || !node2.IsBlocked);
    }
}
