/*
 * Applies the cutscene manager's current office state to this scene. The background sprite is
 * copied on every call. The prop and the extra object are rebuilt only when the prefab the manager
 * returns has changed: the old instance is destroyed and the new one is parented under its holder.
 * Start hides the placeholder prop image, uses its transform as the prop holder, and runs one
 * update.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CutsceneOfficeBackground : MonoBehaviour
{
    public Image m_background;
    public Image m_prop;
    public Transform m_objectHolder;
    GameObject m_currentProp;
    GameObject m_currentPropPrefab;
    GameObject m_currentObject;
    GameObject m_currentObjectPrefab;
    Transform m_propHolder;
    // Use this for initialization

	private void Start ()
    {
		// With no m_prop, m_propHolder stays null and props are never spawned.
		if(m_prop != null)
        {
            m_propHolder = m_prop.transform;
            m_prop.enabled = false;
        }
        UpdateBackground();
	}
	
	public void UpdateBackground()
    {
        m_background.sprite = CutsceneManager.Instance.GetCurrentOfficeBackground().sprite;
        
        // Comparing against the cached prefab keeps the current instance across repeated calls. A
        // null prefab, as in the Wrecked state, removes the old prop and spawns nothing.
        if(m_propHolder != null && m_currentPropPrefab != CutsceneManager.Instance.GetCurrentOfficeProp()){
            m_currentPropPrefab = CutsceneManager.Instance.GetCurrentOfficeProp();
            if(m_currentProp != null)
            {
                GameObject.DestroyObject(m_currentProp);
            }
            if (m_currentPropPrefab != null)
            {
                GameObject go = Instantiate(m_currentPropPrefab);
                go.transform.SetParent(m_propHolder);
                go.transform.localPosition = Vector3.zero;                
                RectTransform goT = go.GetComponent<RectTransform>();
                // Zero offsets stretch the prop over the area its anchors mark out inside the
                // holder.
                goT.offsetMin = Vector2.zero;
                goT.offsetMax = Vector2.zero;
                go.transform.localScale = Vector3.one;
                m_currentProp = go;
            }
        }
        // Same replace-on-change rule as the prop; only the Wrecked state supplies an object.
        if (m_objectHolder != null && m_currentObjectPrefab != CutsceneManager.Instance.GetCurrentOfficeObject())
        {
            m_currentObjectPrefab = CutsceneManager.Instance.GetCurrentOfficeObject();
            if (m_currentObject != null)
            {
                GameObject.DestroyObject(m_currentObject);
            }
            if (m_currentObjectPrefab != null)
            {
                GameObject go = Instantiate(m_currentObjectPrefab);
                go.transform.SetParent(m_objectHolder);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                m_currentObject = go;
            }
        }
    }
}
