/*
 * Lightens the sprite toward white and gives it a random alpha, once at Start. Ticking
 * m_RefreshDuringRuntime applies it one more time.
 */
using UnityEngine;

public class IceColor : MonoBehaviour {
	[Space]
	[Tooltip("Will make the object whiter from its current color. Choose by how much")]
	[SerializeField]
	private bool updateColor = true;

	[Tooltip("Will lower the opacity of the object. Choose by how much")]
	[SerializeField]
	private bool updateAlpha = true;

	[Header("Debug")]
	[SerializeField]
	private bool m_RefreshDuringRuntime;

	[SerializeField]
	[Range(0, 255)]
	private int minAlpha = 130;

	[SerializeField]
	[Range(0, 255)]
	private int maxAlpha = 200;

	[SerializeField]
	private int colorIntensity = 2;

	private Color32 m_objColor;

	private void Start()
	{
		ColorUpdate();
	}

	private void Update()
	{
		if(m_RefreshDuringRuntime)
		{
			ColorUpdate();
			m_RefreshDuringRuntime = false;
		}
	}

    private void ColorUpdate()
	{
		// The current colour is read each time, so every refresh lightens the sprite further.
		m_objColor = gameObject.GetComponent<SpriteRenderer>().color;

        if (updateColor)
		{
			// Example: a colorIntensity of 2 adds 0.5 to each channel, so mid grey 0.5 becomes
			// white. Values are clamped when converted back to Color32.
			m_objColor += (Color.white / colorIntensity);	
		}

        if (updateAlpha)
		{
			// Integer Random.Range excludes maxAlpha, so alpha runs from minAlpha to maxAlpha - 1
			// out of 255.
			m_objColor.a = (byte)(Random.Range(minAlpha, maxAlpha));	
		}

       gameObject.GetComponent<SpriteRenderer>().color = m_objColor;
    }
}
