/*
 * At start, picks one of seven equally likely overlay variants and applies its sprite and
 * mirroring to this object; m_overlaySprites needs at least three entries.
 */
using System;
using UnityEngine;

public class GradientOverlayPicker : MonoBehaviour
{
	private void Start()
	{
		Sprite sprite = this.m_overlaySprites[0];
		Vector2 flip = Vector2.one;
        // Roll 0 (1 in 7) keeps sprite 0; 1 and 2 use sprite 1, mirrored on 2; 3 to 6 use sprite 2
        // with each flip combination.
        int roll = UnityEngine.Random.Range(0, 7);
        if (roll == 0)
		{
		}
		else if (roll < 3)
		{
			sprite = this.m_overlaySprites[1];
			if (roll == 2)
			{
				flip = new Vector2(-1f, 1f);
			}
		}
		else
		{
			sprite = this.m_overlaySprites[2];
			switch (roll)
			{
			case 3:
				flip = new Vector2(1f, 1f);
				break;
			case 4:
				flip = new Vector2(-1f, 1f);
				break;
			case 5:
				flip = new Vector2(1f, -1f);
				break;
			case 6:
				flip = new Vector2(-1f, -1f);
				break;
			}
		}
		base.transform.localScale = new Vector3(base.transform.localScale.x * flip.x, base.transform.localScale.y * flip.y, 1f);
		base.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public Sprite[] m_overlaySprites;
}
