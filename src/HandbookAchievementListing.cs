/*
 * Handbook card for one achievement. Setup runs once: it tilts the card slightly and shows either
 * the achievement image or the unseen placeholder, depending on whether the achievement has been
 * earned. Pressed marks the achievement as seen and opens the achievement closeup.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandbookAchievementListing : HandbookListing
{
	public AchievementNames m_name;
	public GameObject _unseen;
	public Image _pogImage;
	public GameObject _newStamp;
	private RectTransform _rectTransform;

	public override void Setup()
	{
		if (_doneSetup == true)
		{
			return;
		}
		
		// Roll to a random angle between -3 and 3 degrees
		_rectTransform = this.transform as RectTransform;
		// Each card gets its own tilt within plus or minus 3 degrees, chosen once because Setup
		// returns early after the first call.
		_rectTransform.localRotation = Quaternion.Euler(new Vector3(0.0f, 0.0f, Random.Range(-3.0f, 3.0f)));

		// Setup ref objects
		_childButton = this.GetComponent<Button>();

		// Setup image
		_pogImage.sprite = AchievementManager.Instance.GetImageFor(m_name);

		// Display text if we have found this enemy type
		if (AchievementManager.Instance.HasGotAchievement(m_name) == false)
		{
			// A locked achievement cannot be pressed, so its closeup cannot be opened.
			_childButton.interactable = false;
			_pogImage.gameObject.SetActive(false);
			_unseen.SetActive(true);
			IsVisible = false;
			_newStamp.SetActive(false);
		}
		else
		{
			_childButton.interactable = true;
			_pogImage.gameObject.SetActive(true);
			_unseen.SetActive(false);
			IsVisible = true;
			// The new stamp appears only for earned achievements that are missing from the saved
			// seen set.
			_newStamp.SetActive(IsNew(m_name));
		}

		_doneSetup = true;
	}

	public override void Pressed()
	{
		base.Pressed();
		_newStamp.SetActive(false);
		MarkSeen(m_name);
		// The button's GameObject is passed in so the closeup can return focus to it on Close.
		Menus.Handbook.Instance.ShowAchievementCloseup(_childButton.gameObject, m_name, _pogImage.sprite);
	}
}
