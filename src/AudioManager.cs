/*
 * Routes the game's music and sound effects through the Master Audio library from one singleton
 * that persists across scene loads. Callers request a playlist by enum value, and Update applies
 * the request on a later frame once the playlist controller is ready. Most other methods are thin
 * wrappers that play a named sound group, either unpositioned or at a world position. A few sounds
 * keep state between calls: the vacuum runs an intro, loop and outro sequence guarded by a flag,
 * and the overheat alarm only changes when its state flips. Each frame the object also follows the
 * camera's audio anchor and switches its own listener off while that camera exists.
 */
using System.Collections.Generic;
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

/// <summary>
/// Only the first instance is kept; Awake destroys any later copy, so one manager carries its state
/// from scene to scene.
/// </summary>
public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Set in Awake by the surviving instance, and null until some AudioManager has awoken.
    /// </summary>
    public static AudioManager Instance;

    /// <summary>
    /// Logical music states that GetNameForPlaylist maps to Master Audio playlist names. PL_None
    /// has no name and means silence.
    /// </summary>
    public enum Playlists
    {
        PL_None,
        PL_Menu,
        PL_Results,
        PL_TitleScreen,

        PL_Env_Office,
        PL_Env_Park,
        PL_Env_Restaurant,
        PL_Env_Industrial,
        PL_Env_Ghost,

        PL_Loading,
        PL_Intro,
        PL_BossFight
    }

   
    /// <summary>
    /// Looked up by name in Update and cached there. While it is null, playlist requests wait in
    /// m_intended and are not applied.
    /// </summary>
    PlaylistController m_playlistController;

    /// <summary>
    /// When set, PlayGhostSFX logs which audio set each ghost sound resolved to.
    /// </summary>
    [SerializeField]
    bool m_debugSFX;

    /// <summary>
    /// The playlist Update last applied. Update compares it with m_intended to detect a pending
    /// change.
    /// </summary>
    [SerializeField]
    Playlists m_playing;

    /// <summary>
    /// Set by StartPlaying or StopMusic and applied by Update on a frame when the controller is
    /// ready. Several requests made before then collapse into the last one.
    /// </summary>
    [SerializeField]
    Playlists m_intended;

    /// <summary>
    /// Serialized, but Awake overwrites it with this GameObject's own listener, which Update
    /// enables only while no CameraMover exists.
    /// </summary>
    [SerializeField]
    AudioListener m_listener;

    /// <summary>
    /// True from PlayVacuum until StopVacuum, so a call repeated every frame starts the intro only
    /// once.
    /// </summary>
    bool m_vacuumOn;
    /// <summary>
    /// Handle to the vacuum intro; its variation's SoundFinished event is what chains the loop.
    /// </summary>
    PlaySoundResult m_vacuum;

    /// <summary>
    /// The last state passed to PlayerWeaponOverheat. The alarm is started or stopped only when a
    /// new value differs from it.
    /// </summary>
    bool m_overheatAlarmOn;

    /// <summary>
    /// A duplicate returns before touching Instance, so the existing singleton and its listener
    /// stay in place. Only the survivor is marked to outlive scene loads.
    /// </summary>
    void Awake()
    {
        if (Instance && Instance != this)
        {
            // DestroyImmediate takes the whole duplicate GameObject down within this frame, not
            // just this component.
            DestroyImmediate(this.gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        m_listener = GetComponent<AudioListener>();
    }

    /// <summary>
    /// Applies the stored volumes once at startup. SetVolumeFromSave falls back to full volume when
    /// no save exists yet.
    /// </summary>
    private void Start()
    {
        SetVolumeFromSave();
    }

    // Update is called once per frame
    void Update()
    {
        // The controller is fetched by name until it is found. Until then no playlist change is
        // applied, and the error is logged on each frame it is still missing.
        if (m_playlistController == null)
        {
            m_playlistController = PlaylistController.InstanceByName("PlaylistController");
            if (m_playlistController == null)
            {
                Debug.LogError("Something's gone wrong with playlist controller");
            }
        }
        else if (m_playlistController.ControllerIsReady)
        {
            // A request is acted on only when it differs from what is playing. For example,
            // StartPlaying(PL_Env_Park) while PL_Menu plays sets m_intended, and the next ready
            // frame starts "Env_Park" and records it.
            if (m_playing != m_intended)
            {
                if (m_intended == Playlists.PL_None)
                {
                    MasterAudio.StopPlaylist();
                }
                else
                {
                    Debug.Log("Trying to play playlist " + m_intended);
                    // The named playlist is started first, then the controller picks a random
                    // song, so each entry into a playlist can begin on a different track.
                    MasterAudio.StartPlaylist(GetNameForPlaylist(m_intended));
                    m_playlistController.PlayRandomSong();
                }

                // Recorded even for PL_None, so a stop request calls StopPlaylist only once.
                m_playing = m_intended;
            }

           
        }

        // While a CameraMover exists, this object copies its m_audio position every frame and
        // keeps its own listener off. Once it is gone, the listener is re-enabled and the object
        // is moved to the origin. Because the branch tests the listener's enabled state, that
        // reset happens once, not every frame.
        if (CameraMover.Instance != null)
        {
            if (m_listener.enabled)
            {
                m_listener.enabled = false;
            }

            transform.position = CameraMover.Instance.m_audio.position;
        }
        else if (!m_listener.enabled)
        {
            m_listener.enabled = true;
            transform.position = Vector3.zero;

        }
    }

    /// <summary>
    /// A request for what is already playing leaves m_intended untouched. So after
    /// StartPlaying(other), a call for the current playlist does not cancel the pending switch to
    /// other.
    /// </summary>
    public void StartPlaying(Playlists Playlist)
    {
        if (Playlist != m_playing)
        {
            m_intended = Playlist;
        }
    }

    /// <summary>
    /// Silence is applied by Update on its next ready frame, through the PL_None branch.
    /// </summary>
    public void StopMusic()
    {
        m_intended = Playlists.PL_None;
    }

    /// <summary>
    /// Muting leaves the "LOOPED" bus's sounds running at zero volume, unlike StopLoops, so
    /// unmuting brings them back mid-play.
    /// </summary>
    public void MuteLoops(bool Mute)
    {
        if (Mute)
        {
            MasterAudio.MuteBus("LOOPED");
        }
        else
        {
            MasterAudio.UnmuteBus("LOOPED");
        }
    }

    public void StopLoops()
    {
        MasterAudio.StopBus("LOOPED");
    }

    /// <summary>
    /// Stops the looped and gameplay buses together. Playlist music and any other bus keep playing.
    /// </summary>
    public void StopChangeRooms()
    {
        MasterAudio.StopBus("LOOPED");
        MasterAudio.StopBus("Gameplay");
    }

    /// <summary>
    /// Stops sound effects through Master Audio's mixer. Music is controlled separately through
    /// playlist requests.
    /// </summary>
    public void StopAllSFX()
    {
        MasterAudio.StopMixer();
    }

    /// <summary>
    /// Pausing holds the gameplay bus's sounds at their current point, so unpausing continues them
    /// instead of restarting them.
    /// </summary>
    public void PauseGameplaySFX(bool pause)
    {
        if (pause)
        {
            MasterAudio.PauseBus("Gameplay");
        }
        else
        {
            MasterAudio.UnpauseBus("Gameplay");
        }

    }

    /// <summary>
    /// Scales a whole-number setting to Master Audio's fractional master level: 10 gives 1.0, 5
    /// gives 0.5 and 0 gives silence.
    /// </summary>
    public void SetVolumeSFX(int volume)
    {
        MasterAudio.MasterVolumeLevel = volume / 10f;
        Debug.Log("SFX volume set to " + MasterAudio.MasterVolumeLevel);
    }

    /// <summary>
    /// The same scaling applied to the playlist master volume, which is set independently of the
    /// SFX level: 7 gives 0.7.
    /// </summary>
    public void SetVolumeMusic(int volume)
    {
        MasterAudio.PlaylistMasterVolume = volume / 10f;
        Debug.Log("Music volume set to " + MasterAudio.PlaylistMasterVolume);
    }

    /// <summary>
    /// Both values start at 10, which maps to full volume 1.0, and are replaced from the save's
    /// options when a save exists. Both setters run in either case, so calling this again after a
    /// save loads reapplies the stored levels.
    /// </summary>
    public void SetVolumeFromSave()
    {
        int sfx = 10; // Defaults
        int music = 10;

        if (SaveManager.Save != null)
        {
            sfx = SaveManager.Save.Options.m_sfx;
            music = SaveManager.Save.Options.m_music;
            Debug.Log("Set Volumes from save (SFX: " + sfx + " M: " + music + ")");
        }
        else
        {
            Debug.Log("No Save yet - setting default volumes");
        }
        SetVolumeSFX(sfx);
        SetVolumeMusic(music);
    }

    public List<AudioSource> GetAudioSource()
    {
        return MasterAudio.MasterAudioSources;
    }

    // Sfx
    public void PlaySFX(Transform trans, string Effect)
    {
        if (trans != null)
        {
            MasterAudio.PlaySound3DFollowTransformAndForget(Effect, trans);
        } else
        {
            MasterAudio.PlaySoundAndForget(Effect);
        }
    }

    /// <summary>
    /// Skipped while the application is shutting down, so objects stopping their sounds during
    /// teardown do not call into Master Audio then.
    /// </summary>
    public void StopSFX(string Effect)
    {
        if (!MasterAudio.AppIsShuttingDown)
        {
            MasterAudio.StopAllOfSound(Effect);
        }
    }

    /// <summary>
    /// Stops every sound attached to that transform, including those started for it through
    /// PlaySFX.
    /// </summary>
    public void StopSFX(Transform trans)
    {
        if (!MasterAudio.AppIsShuttingDown)
        {
            MasterAudio.StopAllSoundsOfTransform(trans);
        }
    }

    /// <summary>
    /// Each wrapper from here maps one call to a fixed group name. Those taking a position play
    /// once at that point and do not follow later movement; those without one play unpositioned.
    /// </summary>
    public void PlayPlayerShot(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("PlayerShotNew", position);
    }

    public void PlayPlayerHit(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("PlayerHit", position);
    }

    public void PlayCollectItem(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("CollectItem", position);
    }

    public void PlayCantCollectItem()
    {
        MasterAudio.PlaySoundAndForget("CantCollectItem");
    }

    public void PlayCollectItemSpecial()
    {
        MasterAudio.PlaySoundAndForget("Collect_Item_Special");
    }

    public void PlayUseFood(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("UseFood", position);
    }

    public void PlayUseDrink(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("UseDrink", position);
    }

    public void PlayUseIcePack()
    {
        MasterAudio.PlaySoundAndForget("UseIcePack");
    }

    public void PlayUseSkeletonKey(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("UseSkeletonKey", position);
    }

    public void PlayThrowItem(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("ItemThrow", position);
    }

    public void PlayUseGenericItem(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("UseGenericItem", position);
    }

    public void PlayItemSpawn(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_Spawn", position);
    }

    public void PlayItemExplosion(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_Explosion", position);
    }

    public void PlayItemBoing(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_Boing", position);
    }

    public void PlayItemWhistle()
    {
        MasterAudio.PlaySoundAndForget("Item_Whistle");
    }

    public void PlayItemBuzzer()
    {
        MasterAudio.PlaySoundAndForget("Item_Buzzer");
    }

    public void PlayItemConfusion(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_Confusion", position);
    }

    public void PlayItemClock()
    {
        MasterAudio.PlaySoundAndForget("Item_Clock");
    }

    public void PlayItemPhoneStatic(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_PhoneStatic", position);
    }

    public void PlayItemRobot(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_Robot", position);
    }

    public void PlayItemBigSplat(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_BigSplat", position);
    }

    public void PlayItemBoo()
    {
        MasterAudio.PlaySoundAndForget("Item_Boo");
    }

    public void PlayItemEarthquake()
    {
        MasterAudio.PlaySoundAndForget("Item_Earthquake");
    }

    public void PlayItemSpecial(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Item_Special", position);
    }

    public void PlayItemBrokenGlass()
    {
        MasterAudio.PlaySoundAndForget("Item_BrokenGlass");
    }

    public void PlayHectorHappy(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("HectorHappy", position);
    }

    /// <summary>
    /// The sequence is: any outro still sounding is cut, the intro plays, and its SoundFinished
    /// event starts the loop. If no variation played, the flag is still set but no loop follows.
    /// </summary>
    public void PlayVacuum()
    {
        if (!m_vacuumOn)
        {
            MasterAudio.StopAllOfSound("VacuumOut");

            m_vacuum = MasterAudio.PlaySound("VacuumIn");
            if (m_vacuum != null && m_vacuum.ActingVariation != null)
            {
                // Subscribes PlayVacuumLoop to this intro's own variation, so the loop begins as
                // soon as that intro finishes.
                m_vacuum.ActingVariation.SoundFinished += PlayVacuumLoop;
            }

            m_vacuumOn = true;
        }
    }
    /// <summary>
    /// Plays the loop without keeping a handle, so StopVacuum stops it by group name.
    /// </summary>
    void PlayVacuumLoop()
    {
        MasterAudio.PlaySoundAndForget("VacuumLoop");
    }

    /// <summary>
    /// Intro and loop are stopped by name before the outro plays; a later PlayVacuum cuts the outro
    /// off. Doing nothing while already off prevents outros from stacking.
    /// </summary>
    public void StopVacuum()
    {
        if (m_vacuumOn)
        {
            MasterAudio.StopAllOfSound("VacuumIn");
            MasterAudio.StopAllOfSound("VacuumLoop");

            MasterAudio.PlaySoundAndForget("VacuumOut");

            m_vacuumOn = false;
        }
    }

    public void PlayerWeaponOverheat(bool Overheating)
    {
        // Check that we're not passing in the same state.
        // If we are, this means the bool has been set to true again from somewhere
        // that it shouldn't, like autofiring!
        if (Overheating != m_overheatAlarmOn)
        {
            // The alarm is played without a handle, so it is stopped by group name. The stored
            // flag means a true call followed by a false call starts it once and stops it once.
            if (Overheating)
            {
                MasterAudio.PlaySoundAndForget("PlayerWeaponOverheat");
            }
            else
            {
                MasterAudio.StopAllOfSound("PlayerWeaponOverheat");
            }

            m_overheatAlarmOn = Overheating;
        }
    }

    /// <summary>
    /// No flag guards venting, unlike the overheat alarm, so each call requests another play until
    /// StopPlayerWeaponVenting stops the group by name.
    /// </summary>
    public void PlayPlayerWeaponVenting()
    {
        MasterAudio.PlaySoundAndForget("PlayerWeaponVenting");
    }

    public void StopPlayerWeaponVenting()
    {
        MasterAudio.StopAllOfSound("PlayerWeaponVenting");
    }

    public void PlayHittingScenery(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("HittingScenery", position);
    }

    public void PlayPlayerShotBounce(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("PlayerShotBounce", position);
    }

    public void PlayHittingGhost(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("HittingGhost", position);
    }

    public void PlayHittingInvincibleGhost(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("HittingGhostInvincible", position);
    }

    public void PlayFloorSlam(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Floor_Slam", position);
    }

    public void PlayMentorTutorial()
    {
        MasterAudio.PlaySoundAndForget("MentorTutorial");
    }

    /// <summary>
    /// The mentor's sounds use the groups named for player two.
    /// </summary>
    public void PlayMentorSpawn(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Player2_Spawn", position);
    }

    public void PlayMentorEscape(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Player2_Escape", position);
    }

    public void PlayMentorSuckup(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Player2_Suckup", position);
    }

    public void PlayMentorDespawn(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Player2_Despawn", position);
    }

    public void PlayMentorShot(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Player2Shot", position);
    }

    // Promotion

    public void PlayPromotionEarned()
    {
        MasterAudio.PlaySoundAndForget("Promotion_Available");
    }

    public void PlayPromotionConfetti()
    {
        MasterAudio.PlaySoundAndForget("Promotion_Confetti");
    }

    public void PlayPromotionShockwave()
    {
        MasterAudio.PlaySoundAndForget("Promotion_Shockwave");
    }

    public void PlayPromotionCardDown()
    {
        MasterAudio.PlaySoundAndForget("Promotion_CardDown");
    }

    public void PlayPromotionBonusNavigate()
    {
        MasterAudio.PlaySoundAndForget("Promotion_BonusNavigate");
    }

    public void PlayPromotionBonusSelect()
    {
        MasterAudio.PlaySoundAndForget("Promotion_BonusSelect");
    }

    public void PlayPromotionJobImprove()
    {
        MasterAudio.PlaySoundAndForget("Promotion_JobImprove");
    }
    public void PlayPromotionStamp()
    {
        MasterAudio.PlaySoundAndForget("Promotion_Stamp");
    }

    /// <summary>
    /// Only the job-improve and stamp groups are cut by name; every other promotion sound is left
    /// to finish.
    /// </summary>
    public void StopPromoNoisesIfSkipped()
    {
        MasterAudio.StopAllOfSound("Promotion_JobImprove");
        MasterAudio.StopAllOfSound("Promotion_Stamp");
    }

    // Welcome
    public void PlayTypingOpen()
    {
        MasterAudio.PlaySoundAndForget("UI_EditName_Open");
    }

    public void PlayTyping()
    {
        MasterAudio.PlaySoundAndForget("UI_EditName_Typing");
    }

    public void PlayTypingDelete()
    {
        MasterAudio.PlaySoundAndForget("UI_EditName_Delete");
    }

    public void PlayTypingEnd()
    {
        MasterAudio.PlaySoundAndForget("UI_EditName_End");
    }

    public void PlayTypingSpace()
    {
        MasterAudio.PlaySoundAndForget("UI_EditName_Space");
    }

    // Invoice
    public void PlayInvoiceMoney()
    {
        MasterAudio.PlaySoundAndForget("InvoiceMoney");
    }

    public void PlayQuickSwoosh()
    {
        MasterAudio.PlaySoundAndForget("QuickSwoosh");
    }

    public void PlayInvoiceThud()
    {
        MasterAudio.PlaySoundAndForget("UI_InvoiceThud");
    }

    public void PlayInvoiceTotal()
    {
        MasterAudio.PlaySoundAndForget("UI_InvoiceTotal");
    }

    // UI Popups
    public void PlayDemotion()
    {
        MasterAudio.PlaySoundAndForget("UI_Demotion");
    }

    public void PlayRoomCleared()
    {
        MasterAudio.PlaySoundAndForget("UI_RoomCleared");
    }

    public void PlayUISelect()
    {
        MasterAudio.PlaySoundAndForget("UI_Select");
    }

    public void PlayUICancel()
    {
        MasterAudio.PlaySoundAndForget("UI_Cancel");
    }

    public void PlayUINavigation()
    {
        MasterAudio.PlaySoundAndForget("UI_Move");
    }

    public void PlayUINavigationPaper()
    {
        MasterAudio.PlaySoundAndForget("UI_MovePaper");
    }

    public void PlayUIPopup()
    {
        MasterAudio.PlaySoundAndForget("UI_Popup");
    }

    public void PlayUIPopupClose()
    {
        MasterAudio.PlaySoundAndForget("UI_PopupClose");
    }

    public void PlayUIFallingCoin()
    {
        MasterAudio.PlaySoundAndForget("UI_NewMoney_Coin");
    }

    public void PlayUILoadingDriveOff()
    {
        MasterAudio.PlaySoundAndForget("UI_Loading_DriveOff");
    }

    public void PlayUIHandbookOpen()
    {
        MasterAudio.PlaySoundAndForget("UI_Handbook_Open");
    }
    public void PlayUIHandbookClose()
    {
        MasterAudio.PlaySoundAndForget("UI_Handbook_Close");
    }

    public void PlayUIHandbookPageTurn()
    {
        MasterAudio.PlaySoundAndForget("UI_Handbook_PageTurn");
    }

    public void PlayUIMapZoneUnlocked()
    {
        MasterAudio.PlaySoundAndForget("UI_MapZoneUnlocked");
    }

    public void PlayUIChallengeCompleted()
    {
        MasterAudio.PlaySoundAndForget("UI_Complete_Challenge");
    }

    public void PlayUIChallengeCollected()
    {
        MasterAudio.PlaySoundAndForget("UI_Collect_Challenge");
    }

    public void PlayUIAchievementUnlocked()
    {
        MasterAudio.PlaySoundAndForget("UI_Unlock_Achievement");
    }

    public void PlayUIConceptBought()
    {
        MasterAudio.PlaySoundAndForget("UI_Buy_Concept");
    }

    // level-specific

    public void PlayElevatorShut()
    {
        MasterAudio.PlaySoundAndForget("ElevatorShut");
    }

    public void PlayWoodFurnitureBreak(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("WoodFurnitureBreak", position);
    }

    public void PlayPhotocopierExplode(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("PhotocopierExplode", position);
    }
    public void PlayHostageSpawned()
    {
        MasterAudio.PlaySoundAndForget("HostageRescued");
    }

    public void PlayHostageRescued()
    {
        MasterAudio.PlaySoundAndForget("HostageRescued");
    }

    public void PlayDoorSlimeUp()
    {
        MasterAudio.PlaySoundAndForget("DoorSlimeUp");
    }

    public void PlayDoorSlimeDown()
    {
        MasterAudio.PlaySoundAndForget("DoorSlimeDown");
    }

    // Elevator emergency dungeon
    public void PlayElevatorBell()
    {
        MasterAudio.PlaySoundAndForget("ElevatorBell");
    }

    public void PlayElevatorOpen()
    {
        MasterAudio.PlaySoundAndForget("ElevatorOpen");
    }

    public void PlayElevatorClose()
    {
        MasterAudio.PlaySoundAndForget("ElevatorClose");
    }
    public void PlayFactoryDoor()
    {
        MasterAudio.PlaySoundAndForget("Factory_Open");
    }

    public void PlayRestaurantDoor()
    {
        MasterAudio.PlaySoundAndForget("Restaurant_Open");
    }

    /// <summary>
    /// The volume argument is passed straight through to Master Audio, so 0.5 plays the portal at
    /// half level and the default of 1 plays it at full level. StopGhostPortal stops every instance
    /// by name.
    /// </summary>
    public void PlayGhostPortal(float volume = 1f)
    {
        MasterAudio.PlaySoundAndForget("GhostPortal", volume);
    }

    public void StopGhostPortal()
    {
        MasterAudio.StopAllOfSound("GhostPortal");
    }

    // Ghosts
    public void PlayGhostSFX(Enemy enemy, EnemyAudioActions action, Vector3 position)
    {
        // Reads the enemy's _audioSet and forwards it, so both overloads use the same lookup.
        PlayGhostSFX(enemy._audioSet, action, position);
    }

    public void PlayGhostSFX(EnemyAudioSets audioSet, EnemyAudioActions action, Vector3 position)
    {
        // The group name joins "Ghost", the audio set name and the action name; for example, the
        // Generic set with the Hit action gives "GhostGenericHit". If no group with that name
        // exists, the Generic set is used with the same action, so a new audio set needs groups
        // only for the actions that should sound different.
        if (MasterAudio.SoundGroupExists(string.Format("Ghost{0}{1}", audioSet.ToString(), action.ToString())))
        {
            if (m_debugSFX)
            {
                Debug.Log(string.Format("Playing ghost sfx {0} {1}", audioSet.ToString(), action.ToString()));
            }

            MasterAudio.PlaySound3DAtVector3AndForget(string.Format("Ghost{0}{1}", audioSet.ToString(), action.ToString()), position);
        }
        else
        {
            if (m_debugSFX)
            {
                Debug.Log(string.Format("Playing ghost sfx {0} {1}", EnemyAudioSets.Generic.ToString(), action.ToString()));
            }

            MasterAudio.PlaySound3DAtVector3AndForget(string.Format("Ghost{0}{1}", EnemyAudioSets.Generic.ToString(), action.ToString()), position);
        }
    }

    public void PlayGhostSpawn(Enemy enemy)
    {
        // Passes the audio set directly instead of the enemy. Both routes reach the same name
        // lookup and fallback.
        PlayGhostSFX(enemy._audioSet, EnemyAudioActions.Spawn, enemy.transform.position);
    }

    public void PlayGhostAttack(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.Attack, enemy.transform.position);
    }

    public void PlayGhostAttackForIntro(EnemyAudioSets audioSet )
    {
        // No enemy is given, so the sound is placed at this manager's position, which Update keeps
        // on the camera's audio anchor while a CameraMover exists.
        PlayGhostSFX(audioSet, EnemyAudioActions.Attack, transform.position);
    }

    public void PlayGhostBeingSucked(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.BeingSucked, enemy.transform.position);
    }

    public void PlayGhostDazed(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.Dazed, enemy.transform.position);
    }

    public void PlayGhostHit(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.Hit, enemy.transform.position);
    }

    public void PlayGhostHurtPlayer(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.HurtPlayer, enemy.transform.position);
    }

    public void PlayGhostIdle(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.Idle, enemy.transform.position);
    }

    public void PlayGhostSuckedUp(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.SuckedUp, enemy.transform.position);
    }

    public void PlayGhostTransformUp(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.TransformUp, enemy.transform.position);
    }

    public void PlayGhostTransformDown(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.TransformDown, enemy.transform.position);
    }

    public void PlayGhostGettingAngry(Enemy enemy)
    {
        PlayGhostSFX(enemy, EnemyAudioActions.GettingAngry, enemy.transform.position);
    }

    public void PlayBoss_BlobArmHitFloor(Vector3 position)
    {
        // Boss sounds play once at the given point, like the positioned wrappers above.
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_BlobArmHitFloor", position);
    }

    public void PlayBoss_BlobArmsInGround(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_BlobArmsInGround", position);
    }

    public void PlayBoss_BlobExplode(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_BlobExplode", position);
    }

    public void PlayBoss_BlobPain(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_BlobPain", position);
    }

    public void PlayBoss_FireballShoot(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_FireballShoot", position);
    }

    public void PlayBoss_FireballSplat(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_FireballSplat", position);
    }

    public void PlayBoss_HoverPain(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_HoverPain", position);
    }

    public void PlayBoss_HoverSmash(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_HoverSmash", position);
    }

    public void PlayBoss_Start(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_Start", position);
    }

    public void PlayBoss_HoverGunHit(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_HoverGunHit", position);
    }

    public void PlayBoss_Transform(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_Transform", position);
    }

    public void PlayBoss_BlobShout(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_BlobShout", position);
    }

    public void PlayBoss_HoverShout(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_HoverShout", position);
    }

    public void PlayBoss_ArmDespawn(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_ArmDespawn", position);
    }

    public void PlayBoss_ArmSpawn(Vector3 position)
    {
        MasterAudio.PlaySound3DAtVector3AndForget("Boss_ArmSpawn", position);
    }


    // Cutscenes
    public void PlayCutsceneDialogue(CutsceneElements actor, CutsceneEmotions emotion )
    {
        // String concatenation joins the two enum member names with an underscore, so each actor
        // and emotion pairing needs its own group with that name.
        MasterAudio.PlaySoundAndForget(actor + "_" + emotion);
    }

    public void StopCutsceneDialogue(CutsceneElements actor)
    {
        // Each actor has a bus named after it; fading it to silence over half a second avoids a
        // hard cut in the middle of a line. The bus is then stopped and its volume restored so
        // the actor's later lines can be heard.
        MasterAudio.FadeBusToVolume(actor.ToString(), 0.0f, 0.5f, null, true, true);
    }

    /// <summary>
    /// PL_None and any value without a case log a warning and fall back to "Env_Office". The only
    /// caller, Update, never passes PL_None, so that fallback is reached only by an enum value that
    /// has no case here.
    /// </summary>
    string GetNameForPlaylist(Playlists Playlist)
    {
        switch (Playlist)
        {
            case Playlists.PL_Menu:
                return "Menus";

            case Playlists.PL_Results:
                return "Results";

            case Playlists.PL_TitleScreen:
                return "TitleScreen";

            case Playlists.PL_Env_Office:
                return "Env_Office";

            case Playlists.PL_Env_Park:
                return "Env_Park";

            case Playlists.PL_Env_Restaurant:
                return "Env_Restaurant";

            case Playlists.PL_Env_Industrial:
                return "Env_Industrial";

           case  Playlists.PL_Env_Ghost:
                return "Env_Ghost";

            case Playlists.PL_Loading:
                return "Loading";
            
            case Playlists.PL_Intro:
                return "Intro";

            case Playlists.PL_BossFight:
                return "BossFight";

            default:
                Debug.LogWarning("Passed an unrecognised thing in to the playlist manager");
                return "Env_Office";
        }
    }
}
