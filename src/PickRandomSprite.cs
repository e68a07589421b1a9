/*
 * Picks one random index at Start, shows that entry of sprites on this renderer and the same index
 * of childSprites on every child renderer, then disables itself.
 */
using UnityEngine;

public class PickRandomSprite : MonoBehaviour
{

    public Sprite[] sprites;

    [Space(5)]
    public Sprite[] childSprites;

    // Use this for initialization
    void Start()
    {
        int seed = Random.Range(0, sprites.Length);
        GetComponent<SpriteRenderer>().sprite = sprites[seed];
        if (childSprites.Length > 0)
        {
            SpriteRenderer[] childRends = GetComponentsInChildren<SpriteRenderer>();
            if (childRends.Length > 0)
            {
                for (int i = 0; i < childRends.Length; i++)
                {
                    // GetComponentsInChildren also returns this object's own renderer, which is
                    // skipped to keep the sprite picked from sprites.
                    if (childRends[i].transform != this.transform)
                    {
                        childRends[i].sprite = childSprites[seed];
                    }
                }
            }
        }

        this.enabled = false;
    }
}
