/*
 * Handbook sticker for one pickup. Setup runs once and shows the sticker if the pickup has been
 * collected at least once; otherwise it shows a black back and a placeholder. Pressed marks the
 * pickup as seen and opens the item closeup, passing the visible image's sprite and the sticker
 * back sprite as the outline.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandbookItemListing : HandbookListing
{
	public PickupID _pickupID;
	public Image _stickerBackImage;
	public GameObject _visibleImage;
	public GameObject _unseen;
	public GameObject _newStamp;

	public override void Setup()
	{
		if (_doneSetup == true)
		{
			return;
		}

		// Setup ref objects
		_childButton = this.GetComponent<Button>();

		// We want the stamp to be unscaled, counter-act the scaling by the listing's current scale.
		_newStamp.transform.localScale = new Vector2(1.0f / this.transform.localScale.x, 1.0f / this.transform.localScale.y);
		// World rotation is set to zero, so the stamp stays upright even on a tilted listing.
		_newStamp.transform.rotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);

		// Zero collections count as unseen; the button is disabled and the back turns black.
		if (StatManager.Instance.GetItemCollected(_pickupID) < 1)
		{
			_childButton.interactable = false;
			_stickerBackImage.color = Color.black;
			_visibleImage.SetActive(false);
			_unseen.SetActive(true);
			IsVisible = false;
			_newStamp.SetActive(false);
		}
		else
		{
			_childButton.interactable = true;
			_stickerBackImage.color = Color.white;
			_visibleImage.SetActive(true);
			_unseen.SetActive(false);
			IsVisible = true;
			_newStamp.SetActive(IsNew(_pickupID));
		}

		_doneSetup = true;
	}

	public override void Pressed()
	{
		base.Pressed();
		_newStamp.SetActive(false);
		MarkSeen(_pickupID);
		// Open closeup
		Menus.Handbook.Instance.ShowItemCloseup(_childButton.gameObject, _pickupID, _visibleImage.GetComponent<Image>().sprite, _stickerBackImage.sprite);
	}
}
