/*
 * Named float stat whose equality and hash use only the id, so two stats with the same id but
 * different values compare equal.
 */
using System;
using UnityEngine;

[System.Serializable]
public struct PlayStat {
    public string id;
    public float value;

    public PlayStat(string ID, float Value) {
        id = ID;
        value = Value;
    }

    public static bool operator ==(PlayStat a, PlayStat b) {
        return (a.id == b.id);
    }
    public static bool operator !=(PlayStat a, PlayStat b) {
        return (a.id != b.id);
    }
    public override bool Equals(System.Object o) {
        if (o is PlayStat) {
            PlayStat os = (PlayStat)o;
            return (id == os.id);
        }
        return false;
    }
    public override int GetHashCode() {
        // A stat with no id hashes to 0 instead of throwing.
        if ( id == null) {
            return 0;
        }
        return id.GetHashCode();
    }
}
