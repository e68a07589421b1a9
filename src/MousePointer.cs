/*
 * Draws a software mouse cursor as a UI image that follows the hardware mouse, and shows it only
 * while some player controls by mouse. The parent canvas object is the unit kept across scenes and
 * the one destroyed for duplicates or when the control context never uses a mouse. Update toggles
 * the image each frame, and LateUpdate anchors it to the mouse and moves a collision transform to
 * the matching world point.
 */
using System;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[Serializable]
public class MousePointerTypes
{
    public Sprite _sprite;
    public Color _colour;
}

public class MousePointer : MonoBehaviour
{
    public enum PointerType
    {
        None,
        Standard,
        Target,
    }
    
    public static MousePointer Instance;

    public RectTransform m_collision;

    /// <summary>
    /// Indexed by the PointerType value, so entries must follow the enum order: None, Standard,
    /// Target.
    /// </summary>
    public MousePointerTypes[] _pointers;
    
    private RectTransform _rectTransform;
    private Image _image;

    private Vector2 _mousePosition;

    private PointerType _currentPointerType;
    
    private CanvasGroup _canvasGroup;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(transform.parent.gameObject);
        }
        else
        {
            Instance = this;
        }
    }

    private void Start()
    {
        DontDestroyOnLoad(transform.parent.gameObject);
        
        _rectTransform = GetComponent<RectTransform>();
        _image = GetComponent<Image>();
        _canvasGroup = transform.parent.GetComponent<CanvasGroup>();

        // Update and IsAnyPlayerUsingMouse read this manager every frame, so it is created here if
        // missing.
        if (ControlContextManager.Instance == null)
        {
            ControlContextManager.CreateControlContextManager();
        }

        if (ControlContextManager.Instance.NeverUseMouse())
        {
            Destroy(transform.parent.gameObject);
            return;
        }

        Cursor.visible = false;
        
        // The pointer starts hidden and turns on once a player uses the mouse.
        Switch(false);
        SetPointerType(PointerType.Standard);
    }

    // Update is called once per frame
    private void Update()
    {
        if (IsAnyPlayerUsingMouse())
        {
            Switch(true);
        }
        else
        {
            Switch(false);
        }

        // Set every frame, so the system cursor stays hidden even if something else shows it.
        Cursor.visible = false;
    }

    private void LateUpdate()
    {
        _mousePosition = Input.mousePosition;
        // Pinning both anchors to the same screen fraction places the image at the mouse; e.g. x
        // 960 on a 1920-wide screen gives anchor 0.5.
        Vector2 anchor = new Vector2(_mousePosition.x / Screen.width, _mousePosition.y / Screen.height);
        _rectTransform.anchorMin = anchor;
        _rectTransform.anchorMax = anchor;

        if (CameraMover.Instance)
        {
            m_collision.position = CameraMover.Instance.m_camera.ScreenToWorldPoint(_rectTransform.position);
        }
    }

    public void Hide(bool Hidden)
    {
        if (_canvasGroup == null)
        {
            return;
        }
        
        _canvasGroup.DOKill();
        if (Hidden)
        {
            _canvasGroup.DOFade(0, 0.25f);
        }
        else
        {
            _canvasGroup.DOFade(1, 0.25f);
        }
    }

    public void SetPointerType(PointerType type)
    {
        if (_image == null)
        {
            return;
        }
        
        // Sprite and colour change only when the type differs from the last one set;
        // _currentPointerType starts as None, so the first Standard call applies.
        if (_currentPointerType != type)
        {
            _currentPointerType = type;
            
            _image.sprite = _pointers[(int)type]._sprite;
            _image.color = _pointers[(int)type]._colour;
        }
    }
    
    private void Switch(bool TurnOn)
    {
        if (_image.enabled != TurnOn)
        {
            _image.enabled = TurnOn;
            // The canvas blocks raycasts only while the pointer image is off.
            _canvasGroup.blocksRaycasts = !TurnOn;

            if (TurnOn)
            {
                if (EventSystem.current)
                {
                    EventSystem.current.SetSelectedGameObject(null);
                }
            }
        }
    }

    private bool IsAnyPlayerUsingMouse()
    {
        if (ControlContextManager.Instance.UsingMouseAndKeyboard)
        {
            return true;
        }
        
        if (SaveManager.Save != null)
        {
            // The second player counts as a mouse user only while a game is playing, no menu is
            // open and the ghost player should exist.
            if (SaveManager.Save.Options.m_P2Controls == P2Controls.Mouse)
            {
                if (GameGlobals.Instance && GameGlobals.Instance.IsPlaying())
                {
                    if (!GameGlobals.Instance.InAnyMenu())
                    {
                        if (PlayerGhostControls.Instance.ShouldExist)
                        {
                            return true;
                        }

                    }
                }
            }
        }
        
        return false;
    }
}
