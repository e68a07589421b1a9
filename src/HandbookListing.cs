/*
 * Shared base for handbook cards. It holds the card's button and a done-setup flag, plays the UI
 * popup sound on press, and tracks seen entries in the save's HandbookSeen sets for enemies,
 * pickups and achievements. IsNew stays true until MarkSeen adds the entry. MarkSeen asks the
 * handbook to save on exit only when it actually adds something. SetupSave creates the seen record
 * on first use.
 */
using UnityEngine;
using UnityEngine.UI;

public class HandbookListing : HandbookElement
{
	public bool IsVisible { get; protected set; }
	/// <summary>
	/// Returns null until a subclass assigns _childButton, which happens in Setup.
	/// </summary>
	public GameObject SelectableObject
	{
		get
		{
			if (_childButton != null)
			{
				return _childButton.gameObject;
			}
			return null;
		}
	}

	protected Button _childButton;
	protected bool _doneSetup;

	public override void Setup()
	{

	}

	public virtual void Pressed()
	{
		// The sound is skipped when no AudioManager instance exists.
		if (AudioManager.Instance)
		{
			AudioManager.Instance.PlayUIPopup();
		}
	}

	protected bool IsNew(EnemyType enemy)
	{
		SetupSave();
		return !SaveManager.Save.HandbookSeen.m_enemy.Contains(enemy);
	}

	protected bool IsNew(PickupID pickup)
	{
		SetupSave();
		return !SaveManager.Save.HandbookSeen.m_pickup.Contains(pickup);
	}

	protected bool IsNew(AchievementNames achievement)
	{
		SetupSave();
		return !SaveManager.Save.HandbookSeen.m_achievement.Contains(achievement);
	}

	protected void MarkSeen(EnemyType enemy)
	{
		SetupSave();
		// The duplicate check means repeat presses neither add a second entry nor request another
		// save.
		if (!SaveManager.Save.HandbookSeen.m_enemy.Contains(enemy))
		{
			SaveManager.Save.HandbookSeen.m_enemy.Add(enemy);
			Menus.Handbook.Instance.SetSaveOnExit();
		}
	}

	protected void MarkSeen(PickupID pickup)
	{
		SetupSave();
		if (!SaveManager.Save.HandbookSeen.m_pickup.Contains(pickup))
		{
			SaveManager.Save.HandbookSeen.m_pickup.Add(pickup);
			Menus.Handbook.Instance.SetSaveOnExit();
		}
	}

	protected void MarkSeen(AchievementNames achievement)
	{
		SetupSave();
		if (!SaveManager.Save.HandbookSeen.m_achievement.Contains(achievement))
		{
			SaveManager.Save.HandbookSeen.m_achievement.Add(achievement);
			Menus.Handbook.Instance.SetSaveOnExit();
		}
	}

	private void SetupSave()
	{
		// Creates the seen record when the save has none, so the IsNew and MarkSeen lookups above
		// never meet a null record.
		if (SaveManager.Save.HandbookSeen == null)
		{
			SaveManager.Save.HandbookSeen = new SaveHandbookSeen();
		}
	}
}
