/*
 * Handbook card for one enemy type. Setup runs once: it applies a random tilt, picks a matching
 * frame and mask pair, and looks up the kill count. An enemy killed at least once gets its name,
 * animated skeletons and possibly a new stamp; otherwise the unseen placeholder is shown. Pressed
 * marks the enemy as seen and sends the first skeleton graphic's data to the closeup, as a group
 * when there is more than one graphic. Once UpdateNickname has run, OnEnable refreshes the name
 * whenever the card is re-enabled, so renames made elsewhere show up.
 */
using UnityEngine;
using UnityEngine.UI;
using Spine.Unity;
using TMPro;

public class HandbookEnemyListing : HandbookListing
{
	public EnemyType _enemyType = EnemyType.NOT_FOUND;
	public Sprite[] _frameSprites;
	public Sprite[] _maskSprites;
	public HandbookEnemyCloseUpPositionData _closeupPosition;

	[Header("Component References")]
	public GameObject _seenEnemy;
	public GameObject _unseenEnemy;
	public Image _frame;
	public Image _mask;
	public SkeletonGraphic[] _skeletonGraphics;
	public TextMeshProUGUI _nameText;
	public GameObject _newStamp;

	private RectTransform _rectTransform;
	private string _currentNickname;
	private EnemyTypeData _typeData;
	private bool _shouldKeepNameUpdated;

	private void OnEnable()
	{
		// The flag is set only inside UpdateNickname, which Setup calls only for killed enemies,
		// so _typeData is already assigned when this runs.
		if (_shouldKeepNameUpdated == true)
		{
			UpdateNickname();
		}
	}

	public override void Setup()
	{
		if (_doneSetup == true)
		{
			return;
		}

		// Roll to a random angle between -2 and 2 degrees
		_rectTransform = this.GetComponent<RectTransform>();
		_rectTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Random.Range(-2.0f, 2.0f)));

		// Setup ref objects
		_childButton = this.GetComponentInChildren<Button>();

		// Randomize sprites used
		int rand = Random.Range(0, _frameSprites.Length);
		// One index is used for both arrays, so _maskSprites needs at least as many entries as
		// _frameSprites; the integer Range gives 0 to Length - 1.
		_frame.sprite = _frameSprites[rand];
		_mask.sprite = _maskSprites[rand];

		int enemiesKilled = 0;
		// Type values of 60 and above skip the lookup, which leaves enemiesKilled at 0 and the
		// card shown as unseen.
		if ((int)_enemyType < 60)
		{
			_typeData = EnemyManager.Instance.GetEnemyTypeData(_enemyType);
			enemiesKilled = StatManager.Instance.GetEnemyKilled(_typeData.GetTextID());
		}

		// Display text if we have found this enemy type
		if (enemiesKilled > 0)
		{
			_seenEnemy.SetActive(true);
			_unseenEnemy.SetActive(false);
			UpdateNickname();
			IsVisible = true;

			// Show visuals that should be visible
			for (int i = 0; i < _skeletonGraphics.Length; i++)
			{
				// Skip null stuff
				if (_skeletonGraphics[i] == null) { continue; }

				// Set up
				_skeletonGraphics[i].Initialize(false);

				// Set the starting animation
				Spine.TrackEntry entry = _skeletonGraphics[i].AnimationState.SetAnimation(0, _skeletonGraphics[i].startingAnimation, true);
				// Seek offset in case there are multiple particles
				entry.TrackTime = Random.Range(0.0f, entry.AnimationTime);
				// Randomizing the offset and speed stops several graphics on one card from moving
				// in step.
				entry.TimeScale = Random.Range(0.9f, 1.1f);
			}

			_newStamp.SetActive(IsNew(_enemyType));
		}
		else
		{
			_seenEnemy.SetActive(false);
			_unseenEnemy.SetActive(true);
			IsVisible = false;
			_newStamp.SetActive(false);
		}

		_doneSetup = true;
	}

	public override void Pressed()
	{
		base.Pressed();
		_newStamp.SetActive(false);
		MarkSeen(_enemyType);
		Menus.Handbook.Instance.ShowEnemyCloseup(this,
			_childButton.gameObject, _typeData,
			_skeletonGraphics[0].SkeletonDataAsset,
			_skeletonGraphics[0].initialSkinName,
			_skeletonGraphics[0].startingAnimation,
			_closeupPosition, _skeletonGraphics.Length > 1);
	}

	public void UpdateNickname()
	{
		// Turns on the OnEnable refresh from now on.
		_shouldKeepNameUpdated = true;
		_currentNickname = EnemyManager.Instance.GetEnemyNickname(_enemyType);
		// An empty string means no nickname, so the translated default name is shown.
		if (_currentNickname == string.Empty)
		{
			_nameText.text = I2.Loc.LocalizationManager.GetTranslation(_typeData.GetTextID());
		}
		else
		{
			_nameText.text = _currentNickname;
		}
	}
}
