/// <summary>
/// A floor plan for a room built from tiles: one string per row of tiles, the north row first, one
/// digit per tile (the Tile values).
/// </summary>
[System.Serializable]
public class RoomLayout
{
    public enum Tile
    {
        EMPTY = 0,
        HOLE = 2,
        PICKUP_SPAWN = 3,
        HOSTAGE_SPAWN = 4,
        OBSTACLE = 6,
        OBSTACLE_RANDOM = 7,
        ENEMY_SPAWN = 8,
        ENEMY_SPAWN_RANDOM = 9
    }

    public string[] Rows;

    /// <summary>
    /// y counts up from the south row, the last string. Characters other than digits are skipped,
    /// so "0 8 0" and "080" read the same; a tile past a row's end or above the first row is EMPTY.
    /// </summary>
    public Tile GetTile(int x, int y)
    {
        if (Rows == null || x < 0 || y < 0 || y >= Rows.Length)
        {
            return Tile.EMPTY;
        }

        string row = Rows[Rows.Length - 1 - y];
        int column = 0;
        for (int i = 0; i < row.Length; i++)
        {
            if (row[i] < '0' || row[i] > '9')
            {
                continue;
            }

            if (column == x)
            {
                return (Tile)(row[i] - '0');
            }
            column++;
        }

        return Tile.EMPTY;
    }
}
