/*
 * Delete button for one save slot that can be shown or hidden and, when pressed, asks the
 * character-select menu to delete its slot.
 */
using UnityEngine;
using UnityEngine.UI;

public class SaveSlotDelete : MonoBehaviour
{
    public int _saveSlot;

    public Menus.CharSelect _charSelect;

    private Button m_button;
    private Image m_image;

    /// <summary>
    /// Components are fetched on first use, so this works even if it is called before Start.
    /// </summary>
    public void SetState(bool Visible)
    {
        if (!m_button)
        {
            m_button = GetComponent<Button>();
        }
        if (!m_image)
        {
            m_image = GetComponent<Image>();
        }

        m_button.enabled = Visible;
        m_image.enabled = Visible;
    }

    public void OnSelect()
    {
        _charSelect.Button_DeleteSlot(_saveSlot);
    }
}
