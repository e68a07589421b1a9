using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scatters ground scuffs over a room's floor, at most one in each tile-sized cell so they don't
/// pile up.
/// </summary>
public class ScuffMap
{
    private const float CELL_SIZE = 60f;

    private Rect _extents;
    private int _cellsX;
    private List<int> _freeCells;

    public ScuffMap(Rect extents)
    {
        _extents = extents;
        _cellsX = Mathf.Max(0, Mathf.FloorToInt(extents.width / CELL_SIZE));
        int cellsY = Mathf.Max(0, Mathf.FloorToInt(extents.height / CELL_SIZE));

        _freeCells = new List<int>(_cellsX * cellsY);
        for (int i = 0; i < _cellsX * cellsY; i++)
        {
            _freeCells.Add(i);
        }
    }

    /// <summary>
    /// Places up to count scuffs from the variation's GroundScuffs on the floor sprite, each in a
    /// free cell and tinted like the floor's ground detail (the floor's colour, the scuff's alpha).
    /// Stops early once every cell has one.
    /// </summary>
    public void Generate(MersenneTwister rng, int count, Transform floor, int variation)
    {
        Sprite[] scuffs = EnvironmentManager.Instance.GetVariationRoomData(variation).GroundScuffs;
        if (scuffs == null || scuffs.Length == 0)
        {
            return;
        }

        SpriteRenderer floorSprite = floor.GetComponent<SpriteRenderer>();

        for (int i = 0; i < count && _freeCells.Count > 0; i++)
        {
            int pick = rng.Range(0, _freeCells.Count);
            int cell = _freeCells[pick];
            _freeCells.RemoveAt(pick);

            // Somewhere in the middle half of the cell.
            Vector2 position = new Vector2(
                _extents.x + (cell % _cellsX + 0.25f + rng.Float() * 0.5f) * CELL_SIZE,
                _extents.y + (cell / _cellsX + 0.25f + rng.Float() * 0.5f) * CELL_SIZE);

            GameObject scuff = new GameObject("GroundScuff");
            scuff.transform.SetParent(floor);
            scuff.transform.position = position;

            SpriteRenderer scuffSprite = scuff.AddComponent<SpriteRenderer>();
            scuffSprite.sprite = scuffs[rng.Range(0, scuffs.Length)];
            if (floorSprite)
            {
                Color col = scuffSprite.color;
                col.r = floorSprite.color.r;
                col.g = floorSprite.color.g;
                col.b = floorSprite.color.b;
                scuffSprite.color = col;
                scuffSprite.sortingLayerName = floorSprite.sortingLayerName;
                scuffSprite.sortingOrder = floorSprite.sortingOrder + 1;
            }
        }
    }
}
