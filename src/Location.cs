/*
 * Compass and grid helpers on integer coordinates. The Direction extension methods turn, reverse
 * and classify one of four directions. They also move an IntVector2 one cell along or against a
 * direction, pick a direction at random, and turn a direction into an index under three different
 * orderings. IntVector2 is a mutable pair of ints with value equality and a matching hash.
 */
using UnityEngine;
using System;

static class DirectionMethods
{
    /// <summary>
    /// Values outside the four named members are logged as an error and returned unchanged instead
    /// of throwing.
    /// </summary>
    public static Direction Opposite(this Direction d)
    {
        switch (d)
        {
            case Direction.North: return Direction.South;
            case Direction.East: return Direction.West;
            case Direction.South: return Direction.North;
            case Direction.West: return Direction.East;
            default: Debug.LogError("Invalid parameter to Direction.Opposite"); return d;
        }
    }

    /// <summary>
    /// A clockwise quarter turn (North to East to South to West and back to North), so four calls
    /// return the input.
    /// </summary>
    public static Direction Next(this Direction d)
    {
        switch (d)
        {
            case Direction.North: return Direction.East;
            case Direction.East: return Direction.South;
            case Direction.South: return Direction.West;
            case Direction.West: return Direction.North;
            default: Debug.LogError("Invalid parameter to Direction.Next"); return d;
        }
    }

    /// <summary>
    /// North adds 1 to y and East adds 1 to x, so East from (2,5) gives (3,5). Any other value
    /// returns the position unchanged, without logging.
    /// </summary>
    public static IntVector2 StepForward(this Direction d, IntVector2 position)
    {
        IntVector2 newPosition = position;
        switch (d)
        {
            case Direction.North:
                newPosition.y += 1;
                break;
            case Direction.East:
                newPosition.x += 1;
                break;
            case Direction.South:
                newPosition.y -= 1;
                break;
            case Direction.West:
                newPosition.x -= 1;
                break;
        }
        return newPosition;
    }

    /// <summary>
    /// Inverse of StepForward for the four named directions: North from (2,5) gives (2,4).
    /// </summary>
    public static IntVector2 StepBack(this Direction d, IntVector2 position)
    {
        IntVector2 newPosition = position;
        switch (d)
        {
            case Direction.North:
                newPosition.y -= 1;
                break;
            case Direction.East:
                newPosition.x -= 1;
                break;
            case Direction.South:
                newPosition.y += 1;
                break;
            case Direction.West:
                newPosition.x += 1;
                break;
        }
        return newPosition;
    }

    /// <summary>
    /// Together with IsEW this covers only the four named members; any other value makes both
    /// return false.
    /// </summary>
    public static bool IsNS(this Direction d)
    {
        return d == Direction.North || d == Direction.South;
    }

    public static bool IsEW(this Direction d)
    {
        return d == Direction.East || d == Direction.West;
    }

    /// <summary>
    /// The random integer is cast to Direction directly, so which member comes back depends on the
    /// enum's numeric values.
    /// </summary>
    public static Direction Random(MersenneTwister rng)
    {
        int choice = rng.Range(0, 4);
        return (Direction)choice;
    }

    /// <summary>
    /// The three ToInt methods order the directions differently: East is 1 here, 3 from ToInt_NSWE
    /// and 2 from ToInt_NSEW. A caller must use the variant that matches its own index order.
    /// Unknown values fall back to the raw enum value.
    /// </summary>
    public static int ToInt_NESW(this Direction d)
    {
        switch (d)
        {
            case Direction.North: return 0;
            case Direction.East: return 1;
            case Direction.South: return 2;
            case Direction.West: return 3;
            default: Debug.LogError("Invalid direction for ToInt_NESW"); return (int)d;
        }
    }

    public static int ToInt_NSWE(this Direction d)
    {
        switch (d)
        {
            case Direction.North: return 0;
            case Direction.South: return 1;
            case Direction.West: return 2;
            case Direction.East: return 3;
            default: Debug.LogError("Invalid direction for ToInt_NSWE"); return (int)d;
        }
    }

    public static int ToInt_NSEW(this Direction d)
    {
        switch (d)
        {
            case Direction.North: return 0;
            case Direction.South: return 1;
            case Direction.East: return 2;
            case Direction.West: return 3;
            default: Debug.LogError("Invalid direction for ToInt_NSEW"); return (int)d;
        }
    }
}

public struct IntVector2
{
    public int x;
    public int y;
    public IntVector2(int setX, int setY)
    {
        x = setX;
        y = setY;
    }

    public IntVector2(IntVector2 other)
    {
        x = other.x;
        y = other.y;
    }

    public static bool operator ==(IntVector2 a, IntVector2 b)
    {
        return (a.x == b.x && a.y == b.y);
    }

    public static bool operator !=(IntVector2 a, IntVector2 b)
    {
        return (a.x != b.x || a.y != b.y);
    }

    //Object overrides
    public override bool Equals(object o)
    {
        if (o is IntVector2)
        {
            IntVector2 other = (IntVector2)o;
            return (this.x == other.x && this.y == other.y);
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// int.GetHashCode returns the int itself, so (2,5) hashes to 11. (1,0) and (0,3) both give 3,
    /// and Equals tells them apart.
    /// </summary>
    public override int GetHashCode()
    {
        return x.GetHashCode() * 3 + y.GetHashCode();
    }
}
