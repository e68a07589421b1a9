/*
 * Keeps one scene-wide instance that positions and recolours the background parallax layers for
 * the room in view. At Start one PickOneLayers entry is enabled for the whole job. SetRoomData
 * then, per room, moves the holder to the room centre, shows only the randomised layer matching
 * the room's ParallaxLayer, and recolours every layer.
 */
using System;
using UnityEngine;

public class ParallaxHolder : MonoBehaviour
{
	public Vector2 Mid { get; private set; }

	public Vector2 Min { get; private set; }

	public Vector2 Size { get; private set; }

	public float CameraSize { get; private set; }

	private void Awake()
	{
		// A second copy is destroyed immediately, so Instance stays on the first.
		if (ParallaxHolder.Instance && ParallaxHolder.Instance != this)
		{
			UnityEngine.Object.DestroyImmediate(base.gameObject);
			return;
		}
		ParallaxHolder.Instance = this;
	}

	private void Start()
	{
		if (this.PickOneLayers.Length > 0)
		{
			int layerIndex = UnityEngine.Random.Range(0, this.PickOneLayers.Length);
			Debug.Log("Randomlayer = " + layerIndex);
			for (int i = 0; i < this.PickOneLayers.Length; i++)
			{
				this.PickOneLayers[i].gameObject.SetActive(false);
			}
			this.PickOneLayers[layerIndex].gameObject.SetActive(true);
		}
	}

	private void Update()
	{
	}

	/// <summary>
	/// max is inclusive, and -1 means no upper limit; both ends are clamped to the layer array, so
	/// min 1 with max 2 draws 1 or 2.
	/// </summary>
	public int GetRandomLayer(MersenneTwister rng, int min, int max)
	{
		int upperBound = max + 1;
		if (upperBound == 0)
		{
			upperBound = this.RandomisedLayers.Length;
		}
		return rng.Range(Mathf.Max(min, 0), Mathf.Min(upperBound, this.RandomisedLayers.Length));
	}

	/// <summary>
	/// Round-robin: returns the current count, then advances and wraps at the array length, giving
	/// 0, 1, 2, 0 for three layers.
	/// </summary>
	public int GetNextLayer()
	{
		int layerCount = this.m_layerCount;
		this.m_layerCount++;
		if (this.m_layerCount >= this.RandomisedLayers.Length)
		{
			this.m_layerCount = 0;
		}
		return layerCount;
	}

	public void SetRoomData(Vector2 roomMid, Vector2 roomMin, Vector2 roomMax, float cameraSize, Room room)
	{
		this.Mid = roomMid;
		this.Min = roomMin;
		this.Size = roomMax - roomMin;
		this.CameraSize = cameraSize;
		base.transform.position = this.Mid;
		for (int i = 0; i < this.RandomisedLayers.Length; i++)
		{
			if (i == room.ParallaxLayer)
			{
				this.RandomisedLayers[i].gameObject.SetActive(true);
				this.RandomisedLayers[i].UpdateColours(room);
			}
			else
			{
				this.RandomisedLayers[i].gameObject.SetActive(false);
			}
		}
		for (int j = 0; j < this.PermanantLayers.Length; j++)
		{
			this.PermanantLayers[j].UpdateColours(room);
		}
		for (int k = 0; k < this.PickOneLayers.Length; k++)
		{
			this.PickOneLayers[k].UpdateColours(room);
		}
	}

	public static ParallaxHolder Instance;

	public ParallaxLayer[] RandomisedLayers;

	public ParallaxLayer[] PermanantLayers;

	[Tooltip("The game will pick one of the layers in this group to display for the whole job. Good for weather.")]
	public ParallaxLayer[] PickOneLayers;

	private int m_layerCount;
}
