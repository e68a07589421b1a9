/*
 * Randomly mirrors the child named Selector each time this control is selected or hovered. In
 * mouse-and-keyboard mode, selection also toggles the Selectable off and on.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TMPro;

public class OptionsSelectorWobbler : MonoBehaviour, ISelectHandler, IPointerEnterHandler
{
	private RectTransform m_selectorRect;
	[SerializeField]
	private Selectable m_selectable;

	void WobbleSelector()
	{
		if (m_selectorRect == null)
			m_selectorRect =  transform.Find("Selector").GetComponent<RectTransform>();

		if (m_selectorRect != null)
			m_selectorRect.localScale = new Vector3(Random.Range(0, 2) == 0 ? -1f : 1f, Random.Range(0, 2) == 0 ? -1f : 1f, 1f);
	}

	public void OnSelect(BaseEventData eventData)
	{
		WobbleSelector();

		if (ControlContextManager.Instance.UsingMouseAndKeyboard)
		{
			if (m_selectable == null)
				m_selectable = GetComponent<Selectable>();

			if (m_selectable)
			{
				m_selectable.enabled = false;
				m_selectable.enabled = true;
			}
		}
	}

	public void OnPointerEnter(PointerEventData pointerEventData)
	{
		WobbleSelector();
	}
}
