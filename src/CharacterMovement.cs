/*
 * Drives one character across a tile grid. MoveTo gets a TileNode path from TilemapPathfinding,
 * replacing a blocked target with the closest free tile, then marks the path and sets _isMoving.
 * Each FixedUpdate moves the transform toward the current node and advances the index on arrival.
 * MoveToAsync awaits a full leg by checking _isMoving every frame, while Stop, ContinueMove and
 * RecalculatePath share the same path, index and stored destination.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

public class CharacterMovement : MonoBehaviour
{
    public static CharacterMovement Instance { get; private set; }

    [SerializeField] private float _speed = 2f;

    private List<TileNode> _currentPath = new();
    /// <summary>
    /// Node being approached; equals _currentPath.Count once the path is done.
    /// </summary>
    private int _currentPathIndex;
    private bool _isMoving;
    private Vector2Int _destinationGrid;
    /// <summary>
    /// Arrival tolerance in world units, shared by FixedUpdate and RecalculatePath.
    /// </summary>
    private const float MIN_DISTANCE_THRESHOLD = 0.001f;
    
    public event Action OnStartMove;
    public event Action OnStopMove;

    public List<TileNode> CurrentPath => _currentPath;
    public bool IsMoving => _isMoving;
    public int CurrentPathIndex => _currentPathIndex;

    private void Awake()
    {
        // The first instance to wake becomes Instance; any later one destroys its own GameObject.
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
            
            // Step length scales with the parent's x scale, so a parent is required; e.g. speed 2
            // under a parent scaled 3 with a 0.02 s step moves up to 0.12 units.
            float parentScale = transform.parent.lossyScale.x;

            transform.position = Vector3.MoveTowards(transform.position, targetPosition,
                _speed * parentScale * Time.fixedDeltaTime);

            if (FloatComparer.IsLessThan(Vector3.Distance(transform.position, targetPosition), MIN_DISTANCE_THRESHOLD))
            {
                _currentPathIndex++;
                // Reaching the last node clears _isMoving, which MoveToAsync is waiting on.
                if (_currentPathIndex >= _currentPath.Count)
                {
                    _isMoving = false;
                }
            }
        }
    }

    public void MoveTo(Vector2Int destination)
    {
        if (TilemapPathfinding.Instance == null)
            return;

        Vector2Int startGrid = TilemapPathfinding.Instance.WorldToGrid(transform.position);
        
        // Already in the target cell, so the walk is halted and no search is run.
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

        // The substitute's cell replaces _destinationGrid so recalculation keeps aiming at it.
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

        // Walking starts from index 0, the first node FindPath returns.
        _currentPath = path;
        _currentPathIndex = 0;
        _isMoving = true;

        foreach (TileNode node in _currentPath)
        {
            node.SetAsPath();
        }
    }

    /// <summary>
    /// Awaits until _isMoving turns false or the token is cancelled; cancellation ends only the
    /// wait and does not call Stop. When MoveTo leaves _isMoving false, both events fire back to
    /// back.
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
    /// Sums scaled Time.deltaTime across yielded frames until seconds is reached, so it waits at
    /// least one frame and makes no progress while timeScale is 0.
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



    /// <summary>
    /// Keeps path and index so ContinueMove can resume from the same node.
    /// </summary>
    public void Stop()
    {
        _isMoving = false;
    }

    /// <summary>
    /// Resumes only while unwalked nodes remain.
    /// </summary>
    public void ContinueMove()
    {
        if (_currentPath != null && _currentPathIndex < _currentPath.Count)
        {
            _isMoving = true;
        }
    }

    /// <summary>
    /// Repaths from the current cell to the stored _destinationGrid; MoveTo must have run first.
    /// Any early return leaves the path cleared and the character still.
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

        // A character already within the tolerance of the target halts instead of searching.
        if (Vector3.Distance(transform.position, destinationNode.transform.position) < MIN_DISTANCE_THRESHOLD)
        {
            Debug.LogWarning("Already at destination. Recalculation skipped.");
            _isMoving = false;
            return;
        }

        List<TileNode> path = TilemapPathfinding.Instance.FindPath(startNode, destinationNode);
        // An empty result is rejected as well as null, so a new walk always has at least one node.
        if (path == null || path.Count == 0)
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
    }

    /// <summary>
    /// Brute-force nearest search over GetAllNodes by world distance; ties keep the earlier node,
    /// and null is returned only when every node is blocked.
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
    /// Resets each node's highlight, then empties the list in place.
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
