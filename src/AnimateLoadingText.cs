/*
 * Cycles the attached text through zero to three trailing dots, adding one dot each time the timer
 * passes m_animationSpeed seconds.
 */
using UnityEngine;
using TMPro;

public class AnimateLoadingText : MonoBehaviour 
{
	public float			m_animationSpeed;
	
	TextMeshProUGUI			m_text;
	string					m_loadingText;
	float					m_timer;
	int						m_dotCounter;

	// Use this for initialization
	void    Start () 
	{
		m_text = GetComponent<TextMeshProUGUI>();
		
		m_loadingText = string.Empty;
		
		m_text.text = m_loadingText;
	}
	
	// Update is called once per frame
	void Update ()
	{
		m_timer += Time.deltaTime;
		
		if ( m_timer > m_animationSpeed )
		{
			m_timer = 0;
			
	        m_dotCounter++;
			
			// The counter runs 1, 2, 3 while dots are added, and on 4 the text goes back to the
			// empty base text and the counter to 0, so one full cycle takes four intervals.
			if ( m_dotCounter > 3 )
			{
				m_dotCounter = 0;
				
				m_text.text = m_loadingText;
			}
			else
			{
				m_text.text += '.';
			}
		}
	}
}
