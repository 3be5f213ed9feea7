/*
 * Editor context-menu tool that spawns one prefab instance per filled tilemap cell and gives each
 * one its grid coordinates.
 */
using UnityEngine;
using UnityEngine.Tilemaps;
/// <summary>
/// Преобразует тайлы на Tilemap в отдельные объекты с заданным префабом.
/// </summary>
public class TilemapToObjects : MonoBehaviour
{
    [SerializeField]
    private Tilemap _tilemap;
    [SerializeField]
    private GameObject _tilePrefab;

    [SerializeField]
    private Transform _parent;

    [ContextMenu("Convert Tiles To Objects")]
    private void ConvertTilesToObjects()
    {
        BoundsInt bounds = _tilemap.cellBounds;
        // x advances for every row of the bounds, empty rows included, while column counts only
        // filled cells, so gaps within a row are closed up. Example: a first row filled at cellX
        // -3 and -1 yields Tile_0-0 and Tile_0-1.
        int x = 0;

        for (int y = bounds.yMin; y < bounds.yMax; y++)
        {
            int column = 0;
            for (int cellX = bounds.xMin; cellX < bounds.xMax; cellX++)
            {
                if (_tilemap.HasTile(new Vector3Int(cellX, y, 0)))
                {
                    Vector3 worldPosition = _tilemap.CellToWorld(new Vector3Int(cellX, y, 0));
                    worldPosition += new Vector3(0,_tilemap.cellSize.y * 0.5f,0);
                    var tile = Instantiate(_tilePrefab, worldPosition, Quaternion.identity, _parent);

                    tile.GetComponent<TileNode>().Initialize(new Vector2Int(x, column));
                    tile.name = $"Tile_{x}-{column}";
                    column++;
                }
            }
            x++;
        }
    }
}
