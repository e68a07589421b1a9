/*
 * Places room icons on a minimap panel and slides the panel to centre on a point. AddRoom runs a
 * one-time Setup that halves the panel's offsetMin into width and height, then positions each new
 * icon from its grid cell. With cheats on, ticking the serialized flag reveals the whole current
 * floor once.
 */
using DG.Tweening;
using UnityEngine;

public class MapHUD : MonoBehaviour
{
	public static MapHUD Instance;
	
	public GameObject roomPrefab;
	public RectTransform mapRoot;

	private bool _hasSetup;
	
	float width;
	float height;

	[SerializeField]
	private bool m_showWholeMap;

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


	void Start()
	{
	}

	void Update()
	{
		if (AWUtils.Cheats && m_showWholeMap)
		{
			m_showWholeMap = false;
			GameGlobals.Instance.Building.CurrentFloor.RevealWholeMap();
		}
    }

	public MapHUDRoom AddRoom(IntVector2 roomPosition)
	{
		Setup();
		
		GameObject roomObject = Instantiate(roomPrefab, Vector3.zero, transform.rotation);
		roomObject.transform.SetParent(mapRoot);
		// Each grid step is 44 by 38 units, offset by 2 cells; e.g. cell (3,2) lands at (44 +
		// width, height).
		roomObject.transform.localPosition = new Vector2((roomPosition.x - 2) * 44f + width, (roomPosition.y - 2) * 38f + height);

		MapHUDRoom room = roomObject.GetComponent<MapHUDRoom>();

		return room;
	}

	public void FocusOnPoint(Vector2 Position)
	{
		mapRoot.DOLocalMove(Position, 0.5f);
	}
	
	private void Setup()
	{
		if (!_hasSetup)
		{
			_hasSetup = true;
			
			RectTransform tr = GetComponent<RectTransform>();
			width = tr.offsetMin.x / 2;
			height = tr.offsetMin.y / 2;
		}
    }
}
