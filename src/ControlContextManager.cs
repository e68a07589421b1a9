/*
 * Tracks which input device player 0 used last and loads the matching controller button set prefab
 * as a child, which prompts read through ButtonSet to pick their sprites. It is a persistent
 * singleton that other components create on demand. Each Update compares Rewired's last active
 * controller with the stored type and name and reloads the set when either changes. LoadButtonSet
 * starts from the mouse-and-keyboard default, and the P2 controls option or a joystick can
 * override it. The manager also pauses the game when the stored controller disconnects during
 * play.
 */
using System;
using UnityEngine;
using Rewired;
using DG.Tweening;

[RequireComponent( typeof( ControllerButtonSet ) )]
public class ControlContextManager : MonoBehaviour
{
    /// <summary>
    /// The last joystick set loaded, reused when the P2 controls option is Mouse so the glyphs stay
    /// those of the pad last used.
    /// </summary>
    private string m_lastControllerButtonSet = "ControllerButtonSets/Xbox360";

    /// <summary>
    /// Set in Awake; a second instance destroys itself there, so the first one created stays.
    /// </summary>
    public static ControlContextManager     Instance;

    ControllerButtonSet                     m_buttonSet;
    Player                                  m_player;

    //  Types of controller
    [SerializeField]
    ControllerType                          m_oldControllerType;
    [SerializeField]
    string                                  m_oldControllerName;
    [SerializeField]
    int                                     m_oldControllerId;
    [SerializeField]
    bool                                    m_mouseKeyboard;

    bool                                    m_doneInitialSet;

    /// <summary>
    /// AddComponent runs Awake at once on the new active object, so Instance is already set when
    /// this returns, and callers use it on the next line.
    /// </summary>
    public static void CreateControlContextManager()
    {
        if (Instance)
              return;

        GameObject controlContextManager = new GameObject();
        DontDestroyOnLoad(controlContextManager);
        controlContextManager.AddComponent<ControlContextManager>();
        controlContextManager.name = "Control Context Manager";
        Debug.Log(" *********** Created a ControlContextManager");
    }

    public bool UsingMouseAndKeyboard
    {
      get { return m_mouseKeyboard; }
    }

    public ControllerType ControllerType
    {
      get { return m_oldControllerType; }
    }

    /// <summary>
    /// Loads a set on first access if none exists yet, so prompts can ask for sprites before this
    /// Start has run.
    /// </summary>
    public ControllerButtonSet ButtonSet
    {
      get
      {
        if( m_buttonSet == null )
        {
          CheckControllerType( true );
        }

        return m_buttonSet;
      }
    }

    void    Awake()
    {
      if( Instance && Instance != this )
      {
        DestroyImmediate( gameObject );
        return;
      }

      Instance = this;

      // Subscribes to Rewired's static disconnect event.
      ReInput.ControllerDisconnectedEvent += OnControllerDisconnected;
    }

    void    Start()
    {
      CheckControllerType( true );
    }

    void    Update()
    {
      CheckControllerType( false );
    }

    public bool   NeverUseMouse()
    {
      // Always returns false.
      return false;
    }

    public void   ForceUpdate()
    {
      CheckControllerType( true );
    }

    public void OnControllerDisconnected( ControllerStatusChangedEventArgs args )
    {
      Debug.Log( "A controller was disconnected! Name = " + args.name + " Id = " + args.controllerId + " Type = " + args.controllerType );

      //  That's the controller we've been using, try pausing
      if( args.name == m_oldControllerName && args.controllerId == m_oldControllerId )
      {
        Debug.Log( "That's the player's old controller, pausing" );

        if( GameGlobals.Instance && GameGlobals.Instance.IsPlaying() )
          GameGlobals.Instance.Pause();
      }
    }

    /// <summary>
    /// The non-forced path fetches the player lazily and returns on that frame. After that it
    /// reloads when the last active controller's type or name differs from the stored one, or when
    /// no set has been loaded yet.
    /// </summary>
    void    CheckControllerType( bool ForceUpdate )
    {
      if( ForceUpdate )
      {
        LoadButtonSet();
      }
      else
      {
        if( m_player == null )
        {
          if( ReInput.players != null )
          {
            m_player = ReInput.players.GetPlayer( 0 );
          }
          return;
        }
        else
        {
          Controller controller = m_player.controllers.GetLastActiveController();

          if( controller != null )
          {
            //  We've got a cotnroller type now, otherwise er'll use mouse and keyboard by default
            if( ( controller.type  != m_oldControllerType )  || ( m_doneInitialSet == false ) || controller.name != m_oldControllerName )
            {
              LoadButtonSet();
            }
          }
        }
      }
    }

    void    LoadButtonSet()
    {
      //  Overall platform default
      m_oldControllerType = SetPlatformDefault();

      // The name and id are stored here so the disconnect handler can recognise this controller
      // later.
      if (m_player != null && m_player.controllers.GetLastActiveController() != null)
      {
        //  Builds can identity wether this is true or not!
        m_oldControllerName = m_player.controllers.GetLastActiveController().name;
        m_oldControllerId = m_player.controllers.GetLastActiveController().id;
      }


      //  Is there a platform specific button set?
      string                  buttonSetPath = CheckForPlatformSpecificSets();

      //  Nope, search controllers
      if( buttonSetPath == string.Empty )
      {
        //  Set the mouse and keyboard default
        buttonSetPath = "ControllerButtonSets/MouseKeyboard";
        m_mouseKeyboard = true;

        // With the P2 option set to Mouse, the mouse flag is cleared and the last joystick set is
        // used, though a joystick found below still chooses its own set.
        if( SaveManager.Save != null && SaveManager.Save.Options.m_P2Controls == P2Controls.Mouse )
        {
          m_mouseKeyboard = false;

          //  If we're using mouse & motion, use the last set of buttons we used
          buttonSetPath = m_lastControllerButtonSet;
        }

        //  Check for hardware controllers (which can override mouse/keyboard default)
        if( ReInput.players != null )
        {
          m_player = ReInput.players.GetPlayer( 0 );

          if( m_player != null )
          {
            Controller                  controller = m_player.controllers.GetLastActiveController();

            if( controller != null )
            {
              //  If we've got a joystick
              m_oldControllerName = m_player.controllers.GetLastActiveController().name; ;

              // Only non-keyboard, non-mouse devices switch to a pad set. The name is upper-cased
              // first, so the checks ignore case, and a name matching neither marker falls back to
              // the Xbox360 set path.
              if( controller.type != ControllerType.Keyboard && controller.type != ControllerType.Mouse )
              {
                m_mouseKeyboard = false;

                if (m_oldControllerName.ToUpper().Contains("DUALSHOCK 4"))
                  buttonSetPath = "ControllerButtonSets/PS4";
                else if (m_oldControllerName.ToUpper().Contains("XBOX ONE"))
                  buttonSetPath = "ControllerButtonSets/XboxOne";
                else
                  buttonSetPath = "ControllerButtonSets/Xbox360";

                //  Remember which one we used so we can default back in mouse and motion mode
                m_lastControllerButtonSet = buttonSetPath;
              }

              //  Update the controller type
              m_oldControllerType = controller.type;
            }
          }
        }
      }

      //  Destroy the old button set
      if( m_buttonSet != null )
      {
        // Destroy is deferred to the end of the frame, but m_buttonSet is replaced straight away,
        // so lookups use the new set at once.
        Destroy( m_buttonSet.gameObject );
      }

      //  Construct a new one
      GameObject              newButtonSet = Instantiate( Resources.Load( buttonSetPath ), Vector3.zero, transform.rotation ) as GameObject;

      newButtonSet.transform.SetParent( transform );

      m_buttonSet = newButtonSet.GetComponent<ControllerButtonSet>();

      m_doneInitialSet = true;
    }

    string        CheckForPlatformSpecificSets()
    {
      return string.Empty;
    }

    ControllerType      SetPlatformDefault()
    {
      // Sets the mouse flag as a side effect as well as returning the default type.
      m_mouseKeyboard = true;
      return ControllerType.Keyboard;
    }
}
