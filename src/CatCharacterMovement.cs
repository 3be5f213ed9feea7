/*
 * Moves one character along tile paths. MoveTo asks TilemapPathfinding for a list of TileNodes
 * from the current cell to a target cell, swapping a blocked target for the nearest unblocked
 * tile, then highlights the nodes and sets _isMoving. FixedUpdate then steps the transform toward
 * each node in order until the last one is reached. MoveToAsync lets callers await a whole leg by
 * polling _isMoving each frame. Stop, ContinueMove and RecalculatePath pause, resume or rebuild
 * the same shared path, index and destination.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class CatCharacterMovement : MonoBehaviour
{
    public static CatCharacterMovement Instance { get; private set; }

    [SerializeField] private float _speed = 2f;

    private List<TileNode> _currentPath = new List<TileNode>();
    private int _currentPathIndex = 0;
    private bool _isMoving = false;
    /// <summary>
    /// Kept by MoveTo, including any substitute free tile, so RecalculatePath can search again
    /// without being given a target.
    /// </summary>
    private Vector2Int _destinationGrid;  
    private const float MIN_DISTANCE_THRESHOLD = 0.001f;
    
    public event Action OnStartMove;
    public event Action OnStopMove;

    public List<TileNode> CurrentPath => _currentPath;
    public bool IsMoving => _isMoving;
    public int CurrentPathIndex => _currentPathIndex;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (_isMoving && _currentPath != null && _currentPathIndex < _currentPath.Count)
        {
            Vector3 targetPosition = _currentPath[_currentPathIndex].transform.position;
            
            // Speed is multiplied by the parent's x scale, so this line needs a parent; e.g.
            // _speed 2, parent scale 0.5 and a 0.02 s fixed step allow at most 2 × 0.5 × 0.02 =
            // 0.02 world units per tick.
            float parentScale = transform.parent.lossyScale.x;

            transform.position = Vector3.MoveTowards(transform.position, targetPosition,
                _speed * parentScale * Time.fixedDeltaTime);

            // MoveTowards does not overshoot, so the last step lands on the node; advancing past
            // the final node clears _isMoving, which ends MoveToAsync's wait.
            if (FloatComparer.IsLessThan(Vector3.Distance(transform.position, targetPosition), MIN_DISTANCE_THRESHOLD))
            {
                _currentPathIndex++;
                if (_currentPathIndex >= _currentPath.Count)
                {
                    _isMoving = false;
                }
            }
        }
    }

    /// <summary>
    /// Every failure branch logs and sets _isMoving false; with no TilemapPathfinding instance it
    /// returns without touching any state.
    /// </summary>
    public void MoveTo(Vector2Int destination)
    {
        if (TilemapPathfinding.Instance == null)
            return;

        Vector2Int startGrid = TilemapPathfinding.Instance.WorldToGrid(transform.position);
        
        if (startGrid == destination)
        {
            Stop();
            return;
        }

        ClearPathVisual();
        
        _destinationGrid = destination;

        TileNode startNode = TilemapPathfinding.Instance.GetNodeAt(startGrid);
        TileNode destinationNode = TilemapPathfinding.Instance.GetNodeAt(destination);

        if (startNode == null || destinationNode == null)
        {
            Debug.LogError("Failed to determine start or destination grid cell for pathfinding");
            _isMoving = false;
            return;
        }

        // _destinationGrid is updated too, so a later RecalculatePath aims at the same substitute
        // tile.
        if (destinationNode.IsBlocked)
        {
            Debug.LogWarning("Destination is blocked. Finding nearest free tile...");
            TileNode freeTile = FindNearestFreeTile(destinationNode);

            if (freeTile == null)
            {
                Debug.LogError("No free tile found near destination. Aborting.");
                _isMoving = false;
                return;
            }

            _destinationGrid = freeTile.gridPosition;
            destinationNode = freeTile;
            Debug.LogWarning($"New destination set to: {_destinationGrid}");
        }

        List<TileNode> path = TilemapPathfinding.Instance.FindPath(startNode, destinationNode);
        if (path == null)
        {
            Debug.LogError("Path not found");
            _isMoving = false;
            return;
        }

        _currentPath = path;
        _currentPathIndex = 0;
        _isMoving = true;

        foreach (TileNode node in _currentPath)
        {
            node.SetAsPath();
        }
    }

    /// <summary>
    /// Completes once _isMoving is false, on arrival or after Stop, or when the token is cancelled.
    /// If MoveTo leaves _isMoving false, OnStopMove fires right after OnStartMove. Cancelling only
    /// ends the wait: _isMoving stays set and FixedUpdate keeps walking.
    /// </summary>
    public async UniTask MoveToAsync(Vector2Int destination, System.Threading.CancellationToken token = default)
    {
        MoveTo(destination);
        OnStartMove?.Invoke();

        try
        {
            while (_isMoving && !token.IsCancellationRequested)
            {
                await WaitForGameSecondsAsync(0.0001f);
            }
        }
        catch (OperationCanceledException)
        {
            Debug.Log("MoveToAsync was cancelled.");
        }

        OnStopMove?.Invoke();
    }


    /// <summary>
    /// Yields at least once, summing scaled Time.deltaTime until seconds is reached; with 0.0001
    /// any frame whose deltaTime is at least that ends it after one yield, while Time.timeScale 0
    /// keeps it waiting.
    /// </summary>
    private async UniTask WaitForGameSecondsAsync(float seconds)
    {
        float elapsed = 0f;

        while (elapsed < seconds)
        {
            elapsed += Time.deltaTime;
            await UniTask.Yield();
        }
    }


    public void Stop()
    {
        _isMoving = false;
    }

    public void ContinueMove()
    {
        if (_currentPath != null && _currentPathIndex < _currentPath.Count)
        {
            _isMoving = true;
        }
    }

    /// <summary>
    /// Rebuilds the path from the current cell to _destinationGrid, so MoveTo must have set that
    /// first. Highlights are cleared up front, so each early return leaves the path empty and
    /// FixedUpdate idle.
    /// </summary>
    public void RecalculatePath()
    {
        ClearPathVisual();
        Vector2Int startGrid = TilemapPathfinding.Instance.WorldToGrid(transform.position);
        TileNode startNode = TilemapPathfinding.Instance.GetNodeAt(startGrid);
        TileNode destinationNode = TilemapPathfinding.Instance.GetNodeAt(_destinationGrid);

        if (startNode == null || destinationNode == null)
        {
            Debug.LogWarning("Failed to determine start or destination grid cell for recalculating path");
            _isMoving = false;
            return;
        }

        if (destinationNode.IsBlocked)
        {
            TileNode freeTile = FindNearestFreeTile(destinationNode);
            if (freeTile != null)
            {
                Debug.LogWarning($"Destination is blocked. Redirecting to nearest free tile.");
                _destinationGrid = freeTile.gridPosition;
                destinationNode = freeTile;
            }
            else
            {
                Debug.LogError("Destination is blocked and no free tile found. Movement stopped.");
                _isMoving = false;
                return;
            }
        }

        if (Vector3.Distance(transform.position, destinationNode.transform.position) < MIN_DISTANCE_THRESHOLD)
        {
            Debug.LogWarning("Already at destination. Recalculation skipped.");
            _isMoving = false;
            return;
        }

        List<TileNode> path = TilemapPathfinding.Instance.FindPath(startNode, destinationNode);
        if (path == null)
        {
            Debug.LogError("New path not found! Destination point is in blocked zone!");
            _isMoving = false;
            return;
        }

        _currentPath = path;
        _currentPathIndex = 0;

        foreach (TileNode node in _currentPath)
        {
            node.SetAsPath();
        }

        _isMoving = true;
        Debug.Log("Path recalculated");
    }

    /// <summary>
    /// Scans every node from GetAllNodes by straight-line world distance to the blocked node;
    /// strict less-than keeps the first of equally near tiles, e.g. free tiles at 1.0, 1.0 and 1.4
    /// give the first 1.0 one, and null means no node is unblocked.
    /// </summary>
    private TileNode FindNearestFreeTile(TileNode blockedNode)
    {
        float shortestDistance = float.MaxValue;
        TileNode nearestFreeTile = null;

        foreach (TileNode node in TilemapPathfinding.Instance.GetAllNodes())
        {
            if (!node.IsBlocked)
            {
                float distance = Vector3.Distance(blockedNode.transform.position, node.transform.position);
                if (distance < shortestDistance)
                {
                    shortestDistance = distance;
                    nearestFreeTile = node;
                }
            }
        }

        return nearestFreeTile;
    }

    /// <summary>
    /// After each node's look is reset the list is emptied, which leaves the index at or past Count
    /// so FixedUpdate has nothing to walk.
    /// </summary>
    private void ClearPathVisual()
    {
        if (_currentPath != null)
        {
            foreach (TileNode node in _currentPath)
            {
                node.ResetToDefault();
            }
        }

        _currentPath.Clear();
    }
}
