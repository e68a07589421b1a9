/*
 * Marks an enemy's attack spot on the floor. Place shrinks a tinted sprite from three times its
 * size to normal over the attack delay and fades it in, then flashes it white; an optional line
 * renderer joins the enemy to the spot. Setup must run before Place and acts only once. FadeOut
 * fades the sprite over 0.25 s and then calls Remove, which hides everything at once. The object
 * destroys itself once its Enemy is gone.
 */
using DG.Tweening;
using UnityEngine;

public class FloorTarget : MonoBehaviour
{
	private SpriteRenderer _spriteRenderer;

	private LineRenderer _lineRenderer;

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
			_lineRenderer = GetComponent<LineRenderer>();
			if ((bool)_lineRenderer)
			{
				_lineRenderer.startColor = AWUtils.SetAlpha(Enemy.Colour, 0.25f);
				_lineRenderer.endColor = AWUtils.SetAlpha(Enemy.Colour, 0.25f);
				// The line sits on the Shadows sorting layer and stays hidden until Place.
				_lineRenderer.sortingLayerName = "Shadows";
				_lineRenderer.enabled = false;
			}
			FadingOut = false;
			if ((bool)Enemy)
			{
				base.gameObject.name = base.gameObject.name + " - " + Enemy;
			}
		}
	}

	public void Place(Vector2 Location, float TimeUntilAttack = 1f)
	{
		base.transform.DOKill();
		base.transform.position = Location;
		base.transform.localScale = Vector2.one * 3f;
		base.transform.DOScale(Vector2.one, TimeUntilAttack).SetEase(Ease.Linear).OnComplete(FlashWhite);
		_spriteRenderer.DOKill();
		_spriteRenderer.color = AWUtils.SetAlpha(m_baseColour, 0f);
		_spriteRenderer.DOFade(0.5f, TimeUntilAttack * 0.75f);
		if ((bool)_lineRenderer)
		{
			_lineRenderer.enabled = true;
			_lineRenderer.SetPosition(0, Enemy.transform.position);
			// The line ends at the sprite's top edge, half its height above Location, rather than
			// at its centre.
			_lineRenderer.SetPosition(1, new Vector2(Location.x, Location.y + _spriteRenderer.sprite.bounds.extents.y));
		}
		FadingOut = false;
	}

	public void FadeOut()
	{
		FadingOut = true;
		DoActualFade();
		if ((bool)_lineRenderer)
		{
			_lineRenderer.enabled = false;
		}
	}

	public void Remove()
	{
		FadingOut = true;
		base.transform.DOScale(new Vector2(1.5f, 1.5f), 0f);
		_spriteRenderer.DOFade(0f, 0f);
		if ((bool)_lineRenderer)
		{
			_lineRenderer.enabled = false;
		}
	}

	private void DoActualFade()
	{
		_spriteRenderer.DOKill();
		_spriteRenderer.DOFade(0f, 0.25f).OnComplete(Remove);
	}

	private void FlashWhite()
	{
		// Skips the flash if a fade-out started during the shrink.
		if (!FadingOut)
		{
			_spriteRenderer.DOKill();
			_spriteRenderer.color = Color.white;
			_spriteRenderer.DOColor(AWUtils.SetAlpha(m_baseColour, 0.5f), 0.1f);
		}
	}
}
