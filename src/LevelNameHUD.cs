/*
 * Shows floor progress as "Level / Total" text, e.g. SetLevel(3, 7) gives "3 / 7", and keeps one
 * instance in Instance.
 */
using TMPro;
using UnityEngine;

public class LevelNameHUD : MonoBehaviour
{
	public static LevelNameHUD Instance;

	private TextMeshProUGUI _text;

	public int CurrentFloor { get; private set; }
	public int TotalFloors { get; private set; }

	private void Awake()
	{
		if (Instance && Instance != this)
		{
			DestroyImmediate(gameObject);
		}
		else
		{
			Instance = this;
		}
	}

	private void Start()
	{
		
	}
	
	private void Update()
	{
		
	}

	public void SetLevel(int Level, int Total)
	{
		CurrentFloor = Level;
		TotalFloors = Total;

		// Looked up on the first call and cached for later ones.
		if (!_text)
		{
			_text = GetComponent<TextMeshProUGUI>();
		}
		
		_text.text = Level + " / " + Total;
	}
}
