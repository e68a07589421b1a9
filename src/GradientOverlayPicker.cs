using System;
using UnityEngine;

public class GradientOverlayPicker : MonoBehaviour
{
	/// <summary>
	/// Seven equally likely outcomes: one plain overlay, two of the second sprite (one mirrored),
	/// and four of the third in every flip. At least three sprites are required.
	/// </summary>
	private void Start()
	{
		Sprite sprite = this.m_overlaySprites[0];
		Vector2 one = Vector2.one;
        int num = UnityEngine.Random.Range(0, 7);
        if (num == 0)
		{
		}
		else if (num < 3)
		{
			sprite = this.m_overlaySprites[1];
			if (num == 2)
			{
				one = new Vector2(-1f, 1f);
			}
		}
		else
		{
			sprite = this.m_overlaySprites[2];
			switch (num)
			{
			case 3:
				one = new Vector2(1f, 1f);
				break;
			case 4:
				one = new Vector2(-1f, 1f);
				break;
			case 5:
				one = new Vector2(1f, -1f);
				break;
			case 6:
				one = new Vector2(-1f, -1f);
				break;
			}
		}
		// Flips by multiplying the existing scale, so signs already set in the prefab are kept.
		base.transform.localScale = new Vector3(base.transform.localScale.x * one.x, base.transform.localScale.y * one.y, 1f);
		base.GetComponent<SpriteRenderer>().sprite = sprite;
	}

	public Sprite[] m_overlaySprites;
}
