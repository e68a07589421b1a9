/*
 * Drives one minimap room icon through stacked CanvasGroups that DOTween fades in and out.
 * Initialise hides every layer, clears both flags and picks one sprite set for the discovered,
 * visited and trap images. A room only moves forward from discovered to visited, while SetActive
 * marks it as current and asks MapHUD to centre on it.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class MapHUDRoom : MonoBehaviour
{
    public Sprite[] _spriteDiscovered;
    public Sprite[] _spriteVisited;
    public Sprite[] _spriteTrap;
    public CanvasGroup _discovered;
    public CanvasGroup _visited;
    public CanvasGroup _trap;
    public CanvasGroup _current;
    public CanvasGroup[] _hostage;
    public CanvasGroup[] _exit;
    public CanvasGroup[] _item;
    public GameObject[] _doors;
    private CanvasGroup _canvasGroup;

    private int _imageSet;

    private bool m_discovered;
    private bool m_visited;

    void Awake()
    {
    }

    void Update()
    {
    }

    public void Initialise()
    {
        if (!_canvasGroup)
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _canvasGroup.alpha = 1;
        }
        
        _discovered.alpha = 0;
        _visited.alpha = 0;
        _trap.alpha = 0;
        _current.alpha = 0;
        
        _hostage[0].alpha = 0;
        _hostage[1].alpha = 0;
        _exit[0].alpha = 0;
        _exit[1].alpha = 0;
        _item[0].alpha = 0;
        _item[1].alpha = 0;
        
        m_discovered = false;
        m_visited = false;

        transform.localScale = Vector3.one;
        // Integer Random.Range excludes the max, so with 3 sprites the index is 0, 1 or 2; the
        // visited and trap arrays must be at least that long.
        _imageSet = Random.Range(0, _spriteDiscovered.Length);
        _discovered.GetComponent<Image>().sprite = _spriteDiscovered[_imageSet];
        _visited.GetComponent<Image>().sprite = _spriteVisited[_imageSet];
        _trap.GetComponent<Image>().sprite = _spriteTrap[_imageSet];
    }

    public void SetActive(bool Active)
    {
        // Stopping running fades first keeps an earlier fade from fighting the new one.
        _current.DOKill();
        _visited.DOKill();

        if (Active)
        {
            _current.DOFade(1, 0.5f);
            _visited.DOFade(1, 1);

        }
        else
        {
            _current.DOFade(0, 0.5f);
        }

        if (Active)
        {
            // The map root moves by the negated local position, so this room ends up at the root's
            // origin.
            MapHUD.Instance.FocusOnPoint(-transform.localPosition);
        }

        transform.localScale = Vector3.one;
    }

    public void SetDiscovered()
    {
        // A visited room is never shown as merely discovered again.
        if (m_discovered || m_visited)
            return;
        
        m_discovered = true;
        _discovered.DOKill();
        _discovered.DOFade(1, 0.5f);
    }

    public void SetVisited()
    {
        if (m_visited)
            return;
        
        m_visited = true;
        _discovered.DOKill();
        // The discovered layer is cleared at once so only the visited layer fades in.
        _discovered.DOFade(0, 0);
        _visited.DOKill();
        _visited.DOFade(1, 1);
    }

    public void AddDoor(Direction dir)
    {
        // Doors are indexed in the direction's NSWE order and are only turned on here; Initialise
        // does not turn them off.
        _doors[dir.ToInt_NSWE()].SetActive(true);
    }

    public void SetHostage(bool active)
    {
        // Showing a marker also reveals the room if it was not yet known.
        SetDiscovered();
        _hostage[0].DOKill();
        _hostage[1].DOKill();
        if (active)
        {
            _hostage[0].DOFade(1, 0.5f);
            _hostage[1].DOFade(1, 0.5f);
        }
        else
        {
            _hostage[0].DOFade(0, 0.5f);
            _hostage[1].DOFade(0, 0.5f);
        }
    }

    public void SetItem(bool active)
    {
        SetDiscovered();
        _item[0].DOKill();
        _item[1].DOKill();
        if (active)
        {
            _item[0].DOFade(1, 0.5f);
            _item[1].DOFade(1, 0.5f);
        }
        else
        {
            _item[0].DOFade(0, 0.5f);
            _item[1].DOFade(0, 0.5f);
        }
    }

    public void SetTrap(bool active)
    {
        SetDiscovered();
        _trap.DOKill();
        if (active)
        {
            _trap.DOFade(1, 0.5f);
        }
        else
        {
            _trap.DOFade(0, 0.5f);
        }
    }

    public void SetExit(bool active)
    {
        // Unlike the other markers, this neither stops running fades nor marks the room
        // discovered.
        if (active)
        {
            _exit[0].DOFade(1, 0.5f);
            _exit[1].DOFade(1, 0.5f);
        }
        else
        {
            _exit[0].DOFade(0, 0.5f);
            _exit[1].DOFade(0, 0.5f);
        }
    }
}
