/*
 * Draws a directional warning chevron on the floor from a position toward a target. Place aims,
 * stretches and fades in the sprite over the attack delay, then flashes it white; FadeOut or
 * Remove hide it. Setup must run before Place, because it fetches the sprite renderer and the
 * enemy's colour, and repeat calls do nothing. The object destroys itself once its Enemy is gone.
 */
using DG.Tweening;
using UnityEngine;

public class FloorChevron : MonoBehaviour
{
	private SpriteRenderer _spriteRenderer;

	private bool m_doneSetup;

	private Color m_baseColour;

	public Enemy Enemy { get; set; }

	public bool FadingOut { get; private set; }

	private void Start()
	{
		Setup();
	}

	private void Update()
	{
		if (!Enemy)
		{
			Object.Destroy(base.gameObject);
		}
	}

	public void Setup()
	{
		if (!m_doneSetup)
		{
			m_doneSetup = true;
			base.transform.SetParent(EnemyManager.Instance.transform);
			m_baseColour = Enemy.Colour;
			_spriteRenderer = GetComponent<SpriteRenderer>();
			_spriteRenderer.color = AWUtils.SetAlpha(m_baseColour, 0f);
			FadingOut = false;
			if ((bool)Enemy)
			{
				base.gameObject.name = base.gameObject.name + " - " + Enemy;
			}
		}
	}

	public void Place(Vector2 Location, Vector2 TargetLocation, float TimeUntilAttack = 1f)
	{
		float distance = Vector2.Distance(Location, TargetLocation);
		Debug.Log("distance: " + distance);
		// Targets 64 units away or closer are ignored, and any current display is left as it is.
		if (!(distance > 64f))
		{
			return;
		}
		base.transform.DOKill();
		base.transform.position = Location;
		base.transform.localScale = new Vector2(0f, 1f);
		base.transform.DOScaleX(0.75f, TimeUntilAttack).SetEase(Ease.Linear).OnComplete(FlashWhite);
		// Atan2 gives the direction angle in radians from the x axis. Multiplying by 57.29578
		// converts it to degrees, and subtracting 90 points the sprite's up axis at the target.
		base.transform.eulerAngles = new Vector3(0f, 0f, Mathf.Atan2(TargetLocation.y - Location.y, TargetLocation.x - Location.x) * 57.29578f - 90f);
		_spriteRenderer.DOKill();
		_spriteRenderer.color = AWUtils.SetAlpha(m_baseColour, 0f);
		_spriteRenderer.DOFade(0.25f, TimeUntilAttack * 0.5f);
		_spriteRenderer.size = new Vector2(64f, 32f);
		// The length is rounded down to whole 32-unit steps, minus one step. For example, 200
		// gives 6 steps, then 5, then 160, so the sprite height grows from 32 to 160.
		distance = (int)(distance / 32f) - 1;
		distance *= 32f;
		DOTween.To(() => _spriteRenderer.size, delegate(Vector2 x)
		{
			_spriteRenderer.size = x;
		}, new Vector2(64f, distance), TimeUntilAttack * 0.5f).SetEase(Ease.Linear);
		FadingOut = false;
	}

	public void FadeOut()
	{
		FadingOut = true;
		DoActualFade();
	}

	public void Remove()
	{
		FadingOut = true;
		base.transform.DOScale(new Vector2(1.5f, 1.5f), 0f);
		_spriteRenderer.DOFade(0f, 0f);
	}

	private void DoActualFade()
	{
		_spriteRenderer.DOKill();
		_spriteRenderer.DOFade(0f, 0.25f).OnComplete(Remove);
	}

	private void FlashWhite()
	{
		// Skips the flash if a fade-out began during the scale tween.
		if (!FadingOut)
		{
			_spriteRenderer.DOKill();
			_spriteRenderer.color = Color.white;
			_spriteRenderer.DOColor(AWUtils.SetAlpha(m_baseColour, 0.25f), 0.1f);
		}
	}
}
