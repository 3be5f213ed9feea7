/*
 * Blocks pathfinding tiles whose world position falls inside a polygon outlined by a list of
 * corner transforms. Place first releases the tiles it blocked before, builds the polygon from the
 * corners, and tests every node from TilemapPathfinding with an even-odd ray test. It records each
 * hit and, during play, asks CharacterMovement to recompute its path. Remove unblocks only the
 * recorded nodes, and OnDisable calls it so a disabled object frees its tiles. Start hides the
 * corner marker sprites unless showing them is enabled.
 */
using System.Collections.Generic;

using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class BlockingObjectByCorners : MonoBehaviour
{
    [SerializeField]
    private bool _isShowPoints;
    [SerializeField]
    private List<Transform> _corners = new List<Transform>();

    /// <summary>
    /// Nodes this object set blocked, kept so Remove can undo exactly those.
    /// </summary>
    private List<TileNode> _blockedNodes = new List<TileNode>();

    private void Start()
    {
        if (!_isShowPoints)
        {
            foreach (Transform corner in _corners)
            {
                if (corner != null)
                    corner.GetComponent<SpriteRenderer>().enabled = false;
            }
        }
    }

    private void OnDisable()
    {
        Remove();
    }

    [ContextMenu("Place")]
    public void Place()
    {
        if(TilemapPathfinding.Instance == null) 
            return;

        // The tiles blocked by an earlier Place are freed before the corner check, so with too
        // few corners nothing stays blocked.
        Remove();

        if (_corners == null || _corners.Count < 3)
        {
            Debug.LogWarning($"[{name}] Not enough corners provided to define a polygon (need at least 3).");
            return;
        }

        Vector2[] polygonPoints = new Vector2[_corners.Count];
        for (int i = 0; i < _corners.Count; i++)
        {
            // A missing corner is taken as the world origin and still counts as a vertex.
            if (_corners[i] != null)
                polygonPoints[i] = _corners[i].position;
            else
                polygonPoints[i] = Vector2.zero;
        }

        List<TileNode> allNodes = TilemapPathfinding.Instance.GetAllNodes();

        foreach (TileNode node in allNodes)
        {
            if(node == null) 
                continue;

            Vector2 nodePos = node.transform.position;

            if (IsPointInPolygon(nodePos, polygonPoints))
            {
                node.IsBlocked = true;
                _blockedNodes.Add(node);
            }
        }

        if (Application.isPlaying && CharacterMovement.Instance != null)
        {
            CharacterMovement.Instance.RecalculatePath();
        }
    }

    [ContextMenu("Remove")]
    public void Remove()
    {
        foreach (TileNode node in _blockedNodes)
        {
            if (node == null) 
                continue;

            node.IsBlocked = false;
        }

        _blockedNodes.Clear();
    }

    private bool IsPointInPolygon(Vector2 point, Vector2[] polygon)
    {
        int numIntersections = 0;

        int polyCorners = polygon.Length;

        for (int i = 0; i < polyCorners; i++)
        {
            Vector2 p1 = polygon[i];
            // The modulo wraps the last corner back to the first, closing the polygon.
            Vector2 p2 = polygon[(i + 1) % polyCorners]; 

            // Only edges crossing the horizontal line through the point count. The strict
            // comparison also means p1.y and p2.y differ here, so the division below is never by
            // zero.
            if (((p1.y > point.y) != (p2.y > point.y)))
            {
                // Example: p1 (0,0), p2 (2,4) and a point at y 2 give xCross 2*2/4+0 = 1, so a
                // point with x below 1 counts this crossing.
                float xCross = (p2.x - p1.x) * (point.y - p1.y) / (p2.y - p1.y) + p1.x;
                if (point.x < xCross)
                {
                    numIntersections++;
                }
            }
        }

        return (numIntersections % 2) == 1;
    }

    private float Cross(Vector2 a, Vector2 b)
    {
        return a.x * b.y - a.y * b.x;
    }
}
