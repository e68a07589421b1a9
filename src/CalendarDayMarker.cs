/*
 * Gives a calendar day marker either the current-day sprite or a random hand-placed look: scale
 * 0.8 to 1.0, optional mirroring on each axis, up to 5 degrees of tilt and up to 5 units of
 * offset.
 */
using UnityEngine;
using UnityEngine.UI;

public class CalendarDayMarker : MonoBehaviour
{
    public Sprite           m_currentDay;
    
    void    Start ()
    {
    }

    public void SetUp(bool IsCurrentDay)
    {
        if (IsCurrentDay)
        {
            GetComponent<Image>().sprite = m_currentDay;
        }
        else
        {
            // Randomise scale, rotation etc...
            float s = Random.Range(0.8f, 1.0f);

            transform.localScale = new Vector3(s, s, 1.0f);

            // The integer overload of Random.Range excludes its maximum, so this returns 0 or 1,
            // giving each flip a 50% chance.
            if (Random.Range(0, 2) == 0)
                transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, 1.0f);

            if (Random.Range(0, 2) == 0)
                transform.localScale = new Vector3(transform.localScale.x, transform.localScale.y * -1, 1.0f);

            transform.rotation = Quaternion.Euler(new Vector3(0, 0, Random.Range(-5.0f, 5.0f)));
            // The offset is added to the current position, so calling SetUp again moves the marker
            // further rather than re-randomising from the original spot.
            transform.localPosition = transform.localPosition + new Vector3(Random.Range(-5.0f, 5.0f), Random.Range(-5.0f, 5.0f), 0);
        }

        enabled = false;
    }    
}
