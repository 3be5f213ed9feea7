/*
 * Debug helper that drives pathfinding from the mouse. Every frame the tile nearest the cursor is
 * highlighted. A left click on an unblocked tile sends the character there and paints its path. A
 * right click toggles a tile's blocked state, makes the character recalculate and repaints the
 * path. Painted tiles are remembered so the old path can be cleared and a hovered path tile gets
 * its path colour back.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Tilemaps;
/// <summary>
/// Отображение пути персонажа по изометрическим тайлам, использует {TilemapPathfinding}.
/// </summary>
public class TilemapPathTester : MonoBehaviour
{
    /// <summary>
    /// Tiles currently painted as path; ResetPath restores them and ResetHover checks membership
    /// here.
    /// </summary>
    private List<TileNode> _highlightedPath = new List<TileNode>();
    private TilemapPathfinding _pathfinding;
    private CharacterMovement _characterMovement;
    private TileNode _hoveredNode;

    private void Start()
    {
        // Cached here, so both singletons must be set before this Start runs.
        _pathfinding = TilemapPathfinding.Instance;
        _characterMovement = CharacterMovement.Instance;
    }
    private void Update()
    {
        UpdateHoveredTile();

        if (Input.GetMouseButtonDown(0))
        {
            var clickedNode = GetClickedTileNode();
            // Clicks on blocked tiles are ignored and leave the old path drawn.
            if (clickedNode == null || clickedNode.IsBlocked) return;
            ResetPath();
            _characterMovement.MoveTo(clickedNode.gridPosition);
            if (_characterMovement.CurrentPath != null)
            {
                DrawPath(_characterMovement.CurrentPath);
            }
        }             
        
        if (Input.GetMouseButtonDown(1))
        {
            var clickedNode = GetClickedTileNode();
            if (clickedNode != null)
            {
                clickedNode.IsBlocked = !clickedNode.IsBlocked;
                // DrawPath returns early on a null path, so a toggle that leaves no route just
                // clears the drawing.
                CharacterMovement.Instance.RecalculatePath();
                ResetPath();
                DrawPath(_characterMovement.CurrentPath);
            }
        }
    }
    private void UpdateHoveredTile()
    {
        TileNode newNode = GetHoveredTileNode();
        
        // Colours change only when the nearest tile changes, so a still cursor triggers no
        // recolouring.
        if (newNode != _hoveredNode)
        {
            ResetHover();
            _hoveredNode = newNode;
            
            if (_hoveredNode != null && !_hoveredNode.IsBlocked)
            {
                _hoveredNode.SetHovered(true);
            }
        }
    }
    
    private TileNode GetHoveredTileNode()
    {
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        mousePos.z = 0;
        return FindClosestTileNode(mousePos);
    }

    private TileNode GetClickedTileNode()
    {
        return GetHoveredTileNode();
    }
    /// <summary>
    /// Linear scan over every node; it yields null only when there are no nodes, so the cursor
    /// always maps to some tile however far away it is.
    /// </summary>
    private TileNode FindClosestTileNode(Vector3 worldPosition)
    {
        TileNode closest = null;
        float minDistance = float.MaxValue;
        
        foreach (var node in _pathfinding.GetAllNodes())
        {
            float distance = Vector3.Distance(node.transform.position, worldPosition);
            if (distance < minDistance)
            {
                minDistance = distance;
                closest = node;
            }
        }
        
        return closest;
    }

    private void ResetPath()
    {
        foreach (var node in _highlightedPath)
        {
            node.ResetToDefault();
        }
        _highlightedPath.Clear();
    }

    private void DrawPath(List<TileNode> path)
    {
        if (path == null) return;
        
        foreach (var node in path)
        {
            node.SetAsPath();
            _highlightedPath.Add(node);
        }
    }    
    
    private void ResetHover()
    {
        // Tiles on the drawn path get their path colour back when the cursor leaves them.
        if (_hoveredNode != null && !_hoveredNode.IsBlocked)
        {
            if (_highlightedPath.Contains(_hoveredNode))
                _hoveredNode.SetAsPath();
            else
                _hoveredNode.ResetToDefault();
        }
    }
}
