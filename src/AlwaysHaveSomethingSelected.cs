using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/* This script is for preventing controller glitches where often controller players will "lose" the navigated UI.
   By simply forcing a selectable element to always be highlighted we can prevent this. We use the last selected
   element to see if our navigated element has become inactive - if it has we either fade out the navigation by
   setting the navigated element to null, or set it back to it's last navigated element. */

public class AlwaysHaveSomethingSelected : MonoBehaviour
{
  [Header("Debug")]
  [SerializeField]
  GameObject                          _lastSelected;
  [SerializeField]
  Selectable                          _lastSelectedSelectable;

  bool                                _wasUsingController;

  void    Start()
  {
    // Instance is read every frame in Update, so the manager must exist before the first frame.
    if( ControlContextManager.Instance == null )
      ControlContextManager.CreateControlContextManager();
  }

  void    Update()
  {
    if( EventSystem.current == null )
      return;

    // Mouse and keyboard players get no forced selection; the highlight is cleared once on the
    // switch so no stale highlight stays on screen.
    if( ControlContextManager.Instance.UsingMouseAndKeyboard )
    {
      //  Just changed from controller to mouse!
      if( _wasUsingController )
      {
        _wasUsingController = false;

        _lastSelected = null;

        EventSystem.current.SetSelectedGameObject( null );
      }

      return;
    }

    // Set on every controller frame so the next switch to mouse is detected exactly once.
    _wasUsingController = true;

    //  If we have nothing selected in the event system..
    if( EventSystem.current.currentSelectedGameObject == null )
    {
      //  .. and we have a last selected gameobject ..
      if( _lastSelected != null )
      {
        //  .. that's still valid, restore it
        if( _lastSelected.activeInHierarchy && _lastSelected.activeSelf && _lastSelectedSelectable != null && _lastSelectedSelectable.IsInteractable() )
        {
           EventSystem.current.SetSelectedGameObject( _lastSelected );
        }
        //  .. that's became in-active, clear it
        else
        {
          Debug.Log( "last selected item is no longer active, clearing" );
          _lastSelected = null;
        }
      }
    }
    else
    {
      //  .. and we have a last and selectable aren't pointing at the same thing ..
      if( EventSystem.current.currentSelectedGameObject != _lastSelected )
      {
        //  .. update it
        _lastSelected = EventSystem.current.currentSelectedGameObject;
        // Cached with the GameObject so the interactability check needs no lookup each frame; null
        // if the selected object has no Selectable.
        _lastSelectedSelectable = _lastSelected.GetComponent<Selectable>();
      }
    }
  }
}
