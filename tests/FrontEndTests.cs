/*
 * Drives the game's front end (boot splash, title, save-slot and ID-card screens, options and
 * controller prompts) through the engine's frame loop in xUnit tests. Begin starts each run,
 * optionally seeding saves through the game's own save manager. ToBootSplash, ToTitleSet and
 * ToSlotSelect then wait for each scene to load, make it active and place the objects its content
 * would hold, wiring references by hand, through Fill's reflection pass or through private fields.
 * RunUntil advances frames until a condition holds and fails otherwise, and State reads
 * CharSelect's private state to follow its screens. Errors and exceptions logged during a run are
 * collected, and End fails the test if any were seen.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using DarkTonic.MasterAudio;
using Manager;
using Menus;
using Rewired;
using Spine.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class FrontEndTests
{
	/// <summary>
	/// Private instance lookup, used to read CharSelect.m_state and Title.m_timer and to set
	/// Options._serviceList.
	/// </summary>
	const BindingFlags c_private = BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// Error and exception messages with their stack traces, gathered by Collect during a run;
	/// Begin clears the list and End requires it to be empty.
	/// </summary>
	static readonly List<string> s_problems = new List<string>();
	/// <summary>
	/// Button sets by name as HandInButtonSets registers them; each call replaces the entries, so
	/// assertions compare against the latest registration.
	/// </summary>
	static readonly Dictionary<string, ControllerButtonSet> s_buttonSets = new Dictionary<string, ControllerButtonSet>();
	/// <summary>
	/// Objects of the current run, set by the scene helpers and read by the tests; sharing them
	/// works because xUnit runs the tests of one class one after another.
	/// </summary>
	static Boot s_boot;
	static ControlContextButtonBar s_startBar;
	static CharSelect s_charSelect;
	static Options s_options;
	static ControllerButton s_editPrompt;

	/// <summary>
	/// Hooked to Application.logMessageReceived; warnings and plain logs are ignored, so only
	/// errors and exceptions make End fail.
	/// </summary>
	static void Collect(string condition, string stackTrace, LogType type)
	{
		if (type == LogType.Error || type == LogType.Exception)
		{
			s_problems.Add(condition + "\n" + stackTrace);
		}
	}

	static T Place<T>(string name, Transform parent = null) where T : Component
	{
		return RunTests.Place<T>(name, parent);
	}

	/// <summary>
	/// Checks done before each frame and runs at most maxFrames frames, then asserts done, so a
	/// condition that is never met fails the test instead of hanging; an already true condition
	/// runs no frame.
	/// </summary>
	static void RunUntil(Func<bool> done, int maxFrames = 600)
	{
		for (int i = 0; i < maxFrames && !done(); i++)
		{
			EngineLoop.RunFrame();
		}
		Assert.True(done());
	}

	static bool Loaded(string scene)
	{
		return SceneManager.GetSceneByName(scene).isLoaded;
	}

	/// <summary>
	/// Reads the private m_state of s_charSelect by reflection, so ToTitleSet must already have run
	/// in this run.
	/// </summary>
	static CharSelect.CharSelectState State()
	{
		return (CharSelect.CharSelectState)typeof(CharSelect).GetField("m_state", c_private).GetValue(s_charSelect);
	}

	// A new run of the program over a fresh data folder. Each save given is first written by an
	// earlier run, through the game's own save manager.
	static void Begin(params (int slot, Action<SaveData> edit)[] saves)
	{
		EngineLoop.Reset();
		// Each run points GAME_DATA_PATH at a new folder under the temp path named with a fresh
		// GUID, so no other test's files are there.
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		if (saves.Length > 0)
		{
			// Seeding needs the first scene loaded and a save icon in place; two frames let them
			// start before any save is made.
			EnginePlayer.LoadFirstScene();
			PlaceSaveIcon();
			EngineLoop.Run(2);
			foreach (var save in saves)
			{
				// Each seed makes a fresh save in its slot, lets edit change it, and runs one
				// frame for the requested write; the reset afterwards leaves only the files on
				// disk for the run that follows.
				SaveManager.SetSaveSlot(save.slot);
				SaveManager.CreateNewSaveGame();
				save.edit(SaveManager.Save);
				SaveManager.RequestSave();
				EngineLoop.RunFrame();
			}
			EngineLoop.Reset();
		}
		// The new run holds no save until a slot is picked.
		SaveManager.Save = null;
		HandInButtonSets();
		// The naming test expects this term formatted with a limit of 20 to read "20 characters
		// max".
		I2.Loc.LocalizationManager.AddTerm("UI_CHARACTER_LIMIT", "{0} characters max");
		s_problems.Clear();
		// Removing before adding keeps Collect subscribed only once, even if an earlier test never
		// reached End.
		Application.logMessageReceived -= Collect;
		Application.logMessageReceived += Collect;
		EnginePlayer.LoadFirstScene();
	}

	static void End()
	{
		// Unsubscribes before asserting, so nothing logged afterwards is added to this run's list.
		Application.logMessageReceived -= Collect;
		Assert.Empty(s_problems);
	}

	// The button prompt sets (engine assets loaded by path), each button its own blank sprite.
	static void HandInButtonSets()
	{
		// The holder is inactive and survives scene loads, so the sets stay registered for loads
		// by path later in the run.
		GameObject holder = new GameObject("ButtonSets");
		holder.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(holder);
		foreach (string name in new[] { "MouseKeyboard", "Xbox360", "XboxOne", "PS4" })
		{
			ControllerButtonSet set = new GameObject(name).AddComponent<ControllerButtonSet>();
			set.transform.SetParent(holder.transform);
			// Each of A, B, X and Y gets a new Sprite named after the set and button, so a
			// prompt's sprite reference shows which set it came from.
			set.Buttons = Array.ConvertAll(new[] { "A", "B", "X", "Y" }, b => new ControllerButtonImagePair { Name = b, ButtonSprite = new Sprite { name = name + b } });
			Resources.AddAsset("ControllerButtonSets/" + name, set.gameObject);
			s_buttonSets[name] = set;
		}
	}

	static void PlaceSaveIcon()
	{
		SaveIcon icon = Place<SaveIcon>("SaveIcon");
		icon.gameObject.AddComponent<CanvasGroup>();
		Place<Animator>("Icon", icon.transform);
	}

	// A prompt bar of ControlContextButtons, each wired to the handler its click calls; the code
	// that owns the bar turns it on.
	static ControlContextButtonBar Bar(string name, Transform parent, params (ControlContextButton.Action action, UnityAction call)[] buttons)
	{
		ControlContextButtonBar bar = Place<ControlContextButtonBar>(name, parent);
		bar.m_setActiveOnStart = false;
		bar.gameObject.AddComponent<CanvasGroup>();
		foreach (var b in buttons)
		{
			// Each button is named after its action and gets a Controller/Image child and a Button
			// image; the pad test finds these by those paths to see which prompt shows.
			ControlContextButton button = Place<ControlContextButton>(b.action.ToString(), bar.transform);
			button.gameObject.AddComponent<CanvasGroup>();
			button.m_buttonAction = b.action;
			button.m_localisationString = string.Empty;
			// A new event whose only listener is the given handler.
			button.m_onActivated = new UnityEvent();
			button.m_onActivated.AddListener(b.call);
			Place<Image>("Image", Place<RectTransform>("Controller", button.transform));
			Place<Image>("Button", button.transform);
		}
		return bar;
	}

	// The blank parts a scene gives its objects: each public reference of these kinds still empty
	// gets an object of its own under parent (the owner if none).
	static readonly Type[] s_parts = { typeof(GameObject), typeof(Transform), typeof(RectTransform), typeof(CanvasGroup), typeof(Image),
		typeof(Button), typeof(Toggle), typeof(Slider), typeof(TextMeshProUGUI), typeof(TMP_InputField), typeof(SkeletonGraphic) };

	static T Fill<T>(T owner, Transform parent = null) where T : Component
	{
		// Only public instance fields of the static type T are read, and a field's type must equal
		// an entry of s_parts exactly. A field counts as empty when it is null or holds a
		// destroyed object, so references set before the call are kept.
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (Array.IndexOf(s_parts, field.FieldType) >= 0 && !(field.GetValue(owner) as UnityEngine.Object))
			{
				RectTransform part = Place<RectTransform>(field.Name, parent ?? owner.transform);
				// GameObject fields take the part's object, Transform and RectTransform fields
				// take the part itself, and any other kind gets a new component of that type on
				// the part's object; for example an Image field named _icon becomes an Image on a
				// RectTransform named _icon.
				object value = field.FieldType == typeof(GameObject) ? part.gameObject : field.FieldType.IsInstanceOfType(part) ? part : (object)part.gameObject.AddComponent(field.FieldType);
				field.SetValue(owner, value);
			}
		}
		return owner;
	}

	static NameEntry PlaceNameEntry(string name, Transform parent)
	{
		NameEntry entry = Place<NameEntry>(name, parent);
		entry.gameObject.AddComponent<CanvasGroup>();
		return Fill(entry);
	}

	// From the start to the boot splash, whose scene holds the splash and the rich presence.
	static void ToBootSplash()
	{
		RunUntil(() => Loaded("Boot"));
		// New objects are created in the active scene, so making Boot active places the splash and
		// the rich presence there.
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Boot"));
		new GameObject("SteamRichPresence").AddComponent<SteamRichPresence>();
		s_boot = Place<Boot>("Boot");
		s_boot.gameObject.AddComponent<CanvasGroup>();
		s_boot.m_listener = s_boot.gameObject.AddComponent<AudioListener>();
		Fill(s_boot);
		// The splots and audio objects start off; the splash test expects the audio ones to be
		// back on once the title set is in.
		foreach (GameObject go in new[] { s_boot.m_leftSplot.gameObject, s_boot.m_rightSplot.gameObject, s_boot.m_audioLeftSplot, s_boot.m_audioRightSplot, s_boot.m_audioVacuum })
		{
			go.SetActive(false);
		}
	}

	// Waits for the Title set and places what its four scenes hold.
	static void ToTitleSet()
	{
		RunUntil(() => Loaded("Options"));
		// Each of Audio, Title, CharSelect and Options is made active in turn, so the objects
		// placed after it are created in that scene.
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Audio"));
		new GameObject("AudioManager").AddComponent<AudioListener>().gameObject.AddComponent<AudioManager>();
		// The plug-in's playlist controller is set to persist across scenes.
		UnityEngine.Object.DontDestroyOnLoad(new GameObject("PlaylistController").AddComponent<PlaylistController>().gameObject);

		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Title"));
		new GameObject("EventSystem").AddComponent<EventSystem>();
		PlaceSaveIcon();
		MousePointer pointer = Place<MousePointer>("MousePointer", Place<CanvasGroup>("PointerCanvas").transform);
		pointer.gameObject.AddComponent<Image>();
		pointer._pointers = new[] { new MousePointerTypes(), new MousePointerTypes(), new MousePointerTypes() };
		pointer.m_collision = Place<RectTransform>("Collision");
		Title title = Fill(Place<Title>("Title"));
		// The start bar's only button, Select, calls Title.OnClickStart; s_startBar keeps it for
		// ToSlotSelect and the title test.
		title._startButtonBar = s_startBar = Bar("StartBar", title.transform, (ControlContextButton.Action.Select, title.OnClickStart));

		SceneManager.SetActiveScene(SceneManager.GetSceneByName("CharSelect"));
		CharSelect cs = s_charSelect = Fill(Place<CharSelect>("CharSelect"));
		cs._nameScreen.transform.localPosition = new Vector3(1920f, 0f, 0f);
		cs._fadeToBlack.alpha = 0f;
		// The Edit prompt sits on the name screen; the pad test checks that its Image takes the
		// active set's X sprite.
		s_editPrompt = Place<Image>("EditPrompt", cs._nameScreen.transform).gameObject.AddComponent<ControllerButton>();
		s_editPrompt.buttonAction = ControllerButton.Action.Edit;
		cs._saveSlotContextBar = Bar("SlotBar", cs._slotSelectScreen.transform, (ControlContextButton.Action.Select, () => cs.Button_SelectSlot(99)), (ControlContextButton.Action.Special, () => cs.Button_DeleteSlot(99)));
		// One naming bar: Select starts, Cancel goes back and Special edits the name.
		cs._namingContextBars = new[] { Bar("IDCardBar", cs._nameScreen.transform, (ControlContextButton.Action.Select, cs.Button_Start), (ControlContextButton.Action.Cancel, cs.Button_Back), (ControlContextButton.Action.Special, cs.Button_EditName)) };
		cs._saveSlots = new SaveSlotSelect[3];
		for (int i = 0; i < 3; i++)
		{
			// Each slot and its delete button hold the slot index 0 to 2 and a link back to
			// CharSelect; Fill then gives the slot its remaining blank parts.
			SaveSlotSelect slot = cs._saveSlots[i] = Place<SaveSlotSelect>("Slot" + i, cs._slotSelectScreen.transform);
			slot.gameObject.AddComponent<Image>();
			slot.gameObject.AddComponent<Button>();
			slot._saveSlot = i;
			slot._charSelect = cs;
			slot._deleteButton = Place<SaveSlotDelete>("Delete", slot.transform);
			slot._deleteButton.gameObject.AddComponent<Button>();
			slot._deleteButton.gameObject.AddComponent<Image>();
			slot._deleteButton._saveSlot = i;
			slot._deleteButton._charSelect = cs;
			Fill(slot);
		}
		ConfirmDialogue confirm = cs._confirmDialogue = Fill(Place<ConfirmDialogue>("ConfirmDelete", cs.transform));
		// The delete test reads this CanvasGroup's interactable flag to see the dialogue open.
		confirm.gameObject.AddComponent<CanvasGroup>();
		confirm.m_controlContextBar = Bar("ConfirmBar", confirm.transform, (ControlContextButton.Action.Select, confirm.Button_Confirm), (ControlContextButton.Action.Cancel, confirm.Button_Cancel));
		cs._nameEntryDialogue = PlaceNameEntry("NameEntry", cs.transform);

		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Options"));
		Options options = s_options = Place<Options>("Options", Place<RectTransform>("OptionsCanvas"));
		// The Screen group is assigned before Fill, so Fill keeps it, and its transform is the
		// parent for the bars, entries and filled parts.
		options._canvasGroup = Place<CanvasGroup>("Screen", options.transform);
		Transform screen = options._canvasGroup.transform;
		options._topLevelBar = Bar("TopLevelBar", screen, (ControlContextButton.Action.Select, options.Button_AcceptChanges), (ControlContextButton.Action.Cancel, options.Button_DiscardChanges));
		options._panelBar = Bar("PanelBar", screen, (ControlContextButton.Action.Cancel, options.Button_Back));
		options._bossIntros = Place<OptionsBossIntroButton>("BossIntros", screen);
		// Fill supplies _bossIntros.m_value, and the I2 Localize added to that object is kept as
		// m_localise.
		options._bossIntros.m_localise = Fill(options._bossIntros).m_value.gameObject.AddComponent<I2.Loc.Localize>();
		options._twitchChannelEntry = PlaceNameEntry("TwitchEntry", screen);
		// This Fill has to come before the loop, which places tabs and panels under the
		// _tabContainer and _panelContainer it supplies.
		Fill(options, screen);
		// Every panel type except NONE gets a tab; Credits gets a tab but no panel.
		foreach (Options.OptionPanelType type in Enum.GetValues(typeof(Options.OptionPanelType)))
		{
			if (type == Options.OptionPanelType.NONE)
			{
				continue;
			}
			OptionsTab tab = Place<OptionsTab>(type + "Tab", options._tabContainer.transform);
			tab.m_panelType = type;
			tab.gameObject.AddComponent<CanvasGroup>();
			tab.gameObject.AddComponent<LayoutElement>();
			Place<Image>("Selected", tab.transform);
			if (type != Options.OptionPanelType.Credits)
			{
				OptionsPanel panel = Place<OptionsPanel>(type + "Panel", options._panelContainer.transform);
				panel.m_panelType = type;
				panel.gameObject.AddComponent<CanvasGroup>();
			}
		}
		// The service list is serialized in the scene with the two services.
		typeof(Options).GetField("_serviceList", c_private).SetValue(options, new List<string> { Options.SERVICE_OPTION_TWITCH, Options.SERVICE_OPTION_MIXER });
	}

	// From the start through the splash and the title's start bar to the save slots.
	static void ToSlotSelect()
	{
		ToBootSplash();
		ToTitleSet();
		// Waits until the start bar can be pressed (about seven seconds, per the title test),
		// presses its only button and waits for the slot screen.
		RunUntil(() => s_startBar.Interactive);
		s_startBar.GetComponentInChildren<ControlContextButton>().UIButtonPressed();
		RunUntil(() => State() == CharSelect.CharSelectState.SlotSelect);
	}

	[Fact]
	public void TheBootSplashAsksForTheTitleAndFadesOnceItsScenesAreIn()
	{
		Begin();
		ToBootSplash();
		// Both splots have played into their logos when the title is asked for, and the Boot set goes.
		RunUntil(() => !Loaded("Boot"));
		Assert.True(s_boot.m_leftLogo.gameObject.activeSelf && s_boot.m_rightLogo.gameObject.activeSelf);
		// At this point the Title scene is not loaded yet; ToTitleSet then waits for the whole
		// set.
		Assert.False(Loaded("Title"));

		ToTitleSet();
		Assert.True(Loaded("Audio") && Loaded("Cutscenes") && Loaded("ChallengeTicker") && Loaded("CharSelect"));
		// The 1.5 to 1.6 second window below counts from here, so it includes the 30 frames run
		// first.
		float loaded = Time.time;
		EngineLoop.Run(30);
		// The splash outlives its scene, holds a second, then hands the listener to the audio manager.
		Assert.True(s_boot);
		Assert.Equal(1f, s_boot.GetComponent<CanvasGroup>().alpha);
		Assert.True(s_boot.m_audioLeftSplot.activeSelf && s_boot.m_audioRightSplot.activeSelf && s_boot.m_audioVacuum.activeSelf);
		Assert.False(s_boot.m_listener.enabled);
		RunUntil(() => !s_boot, 120);
		Assert.InRange(Time.time - loaded, 1.5f, 1.6f);
		End();
	}

	[Fact]
	public void TheTitleStartBarWaitsSevenSecondsAndStartBringsInTheSaveSlots()
	{
		Begin();
		ToBootSplash();
		ToTitleSet();
		Title title = UnityEngine.Object.FindObjectOfType<Title>();
		// m_timer is private, so each call reads it again by reflection.
		Func<float> timer = () => (float)typeof(Title).GetField("m_timer", c_private).GetValue(title);
		ControlContextButton startButton = s_startBar.GetComponentInChildren<ControlContextButton>();
		// Just short of seven seconds the bar is still not interactive, and a press leaves
		// CharSelect in None.
		RunUntil(() => timer() >= 6.98f);
		Assert.False(s_startBar.Interactive);
		startButton.UIButtonPressed();
		Assert.Equal(CharSelect.CharSelectState.None, State());

		// Within ten frames the bar turns interactive, with the timer between 7 and 7.02.
		RunUntil(() => s_startBar.Interactive, 10);
		Assert.InRange(timer(), 7f, 7.02f);
		startButton.UIButtonPressed();
		// The press stops the timer, so its value stays the same while the slot screen comes in.
		float stopped = timer();
		RunUntil(() => State() == CharSelect.CharSelectState.SlotSelect, 60);
		Assert.Equal(stopped, timer());
		Assert.False(s_startBar.Interactive);
		Assert.True(s_charSelect._saveSlotContextBar.Interactive);
		Assert.Equal(1f, s_charSelect._wholeScene.alpha);
		End();
	}

	[Fact]
	public void SaveSlotsDeleteOnConfirmAndANewSlotIsNamedOnTheIDCardThenBeginsTheWeek()
	{
		// Only slot 2 is seeded; slots 0 and 1 have no file.
		Begin((2, save => save.IDCard.m_name = "Old Hand"));
		ToSlotSelect();
		CharSelect cs = s_charSelect;
		SaveSlotSelect old = cs._saveSlots[2];
		Assert.Equal("Old Hand", old._name.text);
		Assert.False(cs._saveSlots[0]._slotInfo.activeSelf);

		// Deleting asks first: cancelled, the file stays; confirmed, it goes and the card empties.
		old._deleteButton.OnSelect();
		Assert.Equal(CharSelect.CharSelectState.ConfirmDelete, State());
		Assert.True(cs._confirmDialogue.GetComponent<CanvasGroup>().interactable);
		cs._confirmDialogue.Button_Cancel();
		Assert.True(SaveManager.FileExists(2));
		old._deleteButton.OnSelect();
		cs._confirmDialogue.Button_Confirm();
		Assert.False(SaveManager.FileExists(2));
		Assert.True(old._slotEmpty.activeSelf);
		Assert.Equal(CharSelect.CharSelectState.SlotSelect, State());

		// An empty slot leads to the ID card.
		cs._saveSlots[0].OnSelect();
		RunUntil(() => State() == CharSelect.CharSelectState.IDCard, 90);
		// Picking empty slot 0 makes it the current slot and puts the default name on the card.
		Assert.Equal(0, SaveManager.CurrentSaveSlot());
		Assert.Equal(CharSelect.DEFAULT_NAME, cs._idCardName.text);

		cs.Button_EditName();
		Assert.Equal("20 characters max", cs._nameEntryDialogue.m_characterLimit.text);
		cs._nameEntryDialogue.m_inputField.text = "Ada Lovelace";
		// Finishing the entry writes the name into the save and onto the card without a frame in
		// between.
		cs._nameEntryDialogue.UI_NameEntryFinished(cs._nameEntryDialogue.m_inputField.text);
		Assert.Equal("Ada Lovelace", SaveManager.Save.IDCard.m_name);
		Assert.Equal("Ada Lovelace", cs._idCardName.text);
		// An empty name falls back to the default one.
		cs.Button_EditName();
		cs._nameEntryDialogue.UI_NameEntryFinished(string.Empty);
		Assert.Equal(CharSelect.DEFAULT_NAME, SaveManager.Save.IDCard.m_name);
		Assert.Equal(CharSelect.CharSelectState.IDCard, State());

		// Day 0: the week begins.
		cs.Button_Start();
		RunUntil(() => Loaded("WeekBegin"), 60);
		// Starting marks the slot as selected, and the CharSelect scene is unloaded.
		Assert.True(SaveManager.Instance.SlotHasBeenSelected);
		Assert.False(Loaded("CharSelect"));
		End();
	}

	[Fact]
	public void OptionsStayPendingUntilAcceptedAndDiscardRestoresThem()
	{
		Begin();
		ToSlotSelect();
		s_charSelect._saveSlots[0].OnSelect();
		RunUntil(() => State() == CharSelect.CharSelectState.IDCard, 90);

		s_charSelect.Button_Options();
		EngineLoop.Run(40);
		// A slider value of 4 is heard at once as master volume 0.4, a tenth of it, while the save
		// keeps 10 until Accept.
		s_options._sfx.value = 4;
		s_options.Button_SetSFX();
		// Screenshake is toggled once, from true to false, and is only written on Accept.
		s_options.Button_SetScreenshake();
		// Heard at once, but not written.
		Assert.Equal(0.4f, MasterAudio.MasterVolumeLevel, 3);
		Assert.Equal(10, SaveManager.Save.Options.m_sfx);
		Assert.True(SaveManager.Save.Options.m_Screenshake);
		s_options.Button_AcceptChanges();
		Assert.Equal(4, SaveManager.Save.Options.m_sfx);
		Assert.False(SaveManager.Save.Options.m_Screenshake);
		EngineLoop.Run(40);
		// After 40 frames the accepted options are in slot 0's file, and the ID card is still up.
		Assert.True(SaveManager.FileExists(0));
		Assert.Equal(CharSelect.CharSelectState.IDCard, State());

		s_charSelect.Button_Options();
		EngineLoop.Run(40);
		s_options._music.value = 2;
		s_options.Button_SetMusic();
		s_options.Button_SetScreenshake();
		// Music 2 is heard as playlist volume 0.2; Discard puts back 1 from the saved 10, and the
		// screenshake toggle is dropped.
		Assert.Equal(0.2f, MasterAudio.PlaylistMasterVolume, 3);
		s_options.Button_DiscardChanges();
		Assert.Equal(1f, MasterAudio.PlaylistMasterVolume, 3);
		Assert.Equal(10, SaveManager.Save.Options.m_music);
		Assert.False(SaveManager.Save.Options.m_Screenshake);
		EngineLoop.Run(40);

		// What was accepted is on disk.
		SaveManager.Load();
		Assert.Equal(4, SaveManager.Save.Options.m_sfx);
		Assert.Equal(10, SaveManager.Save.Options.m_music);
		Assert.False(SaveManager.Save.Options.m_Screenshake);
		End();
	}

	[Fact]
	public void ANewSaveTakesTheMachinesLanguageAndASavedOneIsSwitchedTo()
	{
		CultureInfo culture = CultureInfo.CurrentUICulture;
		try
		{
			// German UI culture for the run; the finally block restores the previous culture even
			// when an assertion fails.
			CultureInfo.CurrentUICulture = new CultureInfo("de-DE");
			Begin((1, save => save.Options.m_chosenLanguage = Languages.French));
			ToSlotSelect();
			s_charSelect._saveSlots[0].OnSelect();
			// The new save in slot 0 takes German from the culture as soon as it is picked, before
			// the ID card is up.
			Assert.Equal(Languages.German, SaveManager.Save.Options.m_chosenLanguage);
			Assert.Equal(Languages.German, LanguageManager.CurrentLanguage);
			RunUntil(() => State() == CharSelect.CharSelectState.IDCard, 90);

			s_charSelect.Button_Back();
			RunUntil(() => State() == CharSelect.CharSelectState.SlotSelect, 90);
			// Picking slot 1 switches both the game's language and I2's to the French saved there.
			s_charSelect._saveSlots[1].OnSelect();
			Assert.Equal(Languages.French, LanguageManager.CurrentLanguage);
			Assert.Equal("French", I2.Loc.LocalizationManager.CurrentLanguage);
			End();
		}
		finally
		{
			CultureInfo.CurrentUICulture = culture;
		}
	}

	[Fact]
	public void VolumesComeFromTheSaveAndTheAudioManagerOutlivesTheTitleSet()
	{
		Begin((1, save =>
		{
			save.Options.m_sfx = 3;
			save.Options.m_music = 6;
			save.SharedState.Day = 4;
		}));
		ToSlotSelect();
		AudioManager audio = AudioManager.Instance;
		// Before a slot is picked no saved volume is applied: master volume is 1 and the title
		// playlist plays.
		Assert.Equal(1f, MasterAudio.MasterVolumeLevel, 3);
		Assert.Equal("TitleScreen", PlaylistController.InstanceByName("PlaylistController").PlaylistName);

		s_charSelect._saveSlots[1].OnSelect();
		// Picking slot 1 applies its volumes in tenths: 3 gives 0.3 and 6 gives 0.6.
		Assert.Equal(0.3f, MasterAudio.MasterVolumeLevel, 3);
		Assert.Equal(0.6f, MasterAudio.PlaylistMasterVolume, 3);
		// A later day goes straight on to the job map, and the Title set unloads.
		RunUntil(() => Loaded("JobSelect"), 60);
		Assert.False(Loaded("Title") || Loaded("Audio"));
		// The audio manager placed in the Audio scene is still alive after that scene unloads, is
		// still the instance and keeps the saved volume.
		EngineLoop.Run(5);
		Assert.True(audio);
		Assert.Same(audio, AudioManager.Instance);
		Assert.Equal(0.3f, MasterAudio.MasterVolumeLevel, 3);
		End();
	}

	[Fact]
	public void APadPressSwitchesThePromptsAndUnpluggingThePadInUsePausesPlay()
	{
		Begin();
		ToSlotSelect();
		ControlContextButton select = s_charSelect._saveSlotContextBar.GetComponentInChildren<ControlContextButton>();
		Image prompt = select.transform.Find("Controller/Image").GetComponent<Image>();
		Image pointer = MousePointer.Instance.GetComponent<Image>();
		Assert.True(ControlContextManager.Instance.UsingMouseAndKeyboard);
		Assert.True(select.transform.Find("Button").gameObject.activeSelf);
		Assert.True(pointer.enabled);

		// A press on a pad with the DualShock name switches to the PS4 set: Select shows its A
		// sprite and the edit prompt its X sprite, the Button image is hidden and the pointer is
		// turned off.
		Joystick pad = ReInput.ConnectJoystick("Sony DUALSHOCK 4 Wireless Controller");
		ReInput.players.GetPlayer(0).SetButton("UI Down", true, pad);
		EngineLoop.Run(3);
		Assert.False(ControlContextManager.Instance.UsingMouseAndKeyboard);
		Assert.Same(s_buttonSets["PS4"].FindSpriteForInput("A"), prompt.sprite);
		Assert.Same(s_buttonSets["PS4"].FindSpriteForInput("X"), s_editPrompt.GetComponent<Image>().sprite);
		Assert.True(prompt.transform.parent.gameObject.activeSelf);
		Assert.False(select.transform.Find("Button").gameObject.activeSelf);
		Assert.False(pointer.enabled);
		// End checks the front end's logs before play begins.
		End();

		// In play: the second player's pad going leaves play on; the first player's pad going pauses.
		GameGlobals globals = RunTests.StartJob(true);
		// The button sets are registered again for the job run.
		HandInButtonSets();
		// The rest of the pause menu, which its summary fills.
		PauseMenu pause = Fill(PauseMenu.Instance);
		// Fill gives the pause menu its blank parts; the challenge list is empty, and the perk
		// list gets a hidden Perk text as its prefab.
		pause.Challenges = new SimpleChallengeInfo[0];
		pause.PerkList = Fill(Place<HandbookPerkList>("PerkList", pause.transform));
		pause.PerkList.m_listPrefab = Place<TextMeshProUGUI>("Perk");
		pause.PerkList.m_listPrefab.gameObject.SetActive(false);
		RunUntil(() => globals.IsPlaying(), 60);
		Joystick inUse = ReInput.ConnectJoystick("Xbox One Controller");
		Joystick other = ReInput.ConnectJoystick("Xbox 360 Controller");
		// Fire on the Xbox One pad makes it the pad in use, which the Joystick controller type
		// shows.
		ReInput.players.GetPlayer(0).SetButton("Fire", true, inUse);
		EngineLoop.Run(2);
		Assert.Equal(ControllerType.Joystick, ControlContextManager.Instance.ControllerType);
		// With no frame run between the unplugs, removing the other pad leaves play on, while
		// removing the pad in use pauses at once and shows the pause menu.
		ReInput.DisconnectJoystick(other);
		Assert.True(globals.IsPlaying());
		ReInput.DisconnectJoystick(inUse);
		Assert.Equal(GameGlobals.GameState.GS_Paused, globals.CurrentState);
		Assert.True(pause.gameObject.activeSelf);
		// End has already run, so exceptions from play are checked through RunTests' list.
		Assert.Empty(RunTests.s_exceptions);
	}

	// The pad's name picks its set, an unknown pad the Xbox 360 one; with the second player on the
	// mouse, the keyboard keeps the last pad's set and the controller mode.
	[Fact]
	public void APadsNameChoosesItsPromptsAndTheSecondPlayersMouseKeepsTheLastPadsOnTheKeyboard()
	{
		// A bare run with no scenes: a fresh data folder, the button sets, a save manager with a
		// new save and the control context manager, given two frames to start.
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid()));
		HandInButtonSets();
		SaveManager.CreateSaveManager();
		SaveManager.CreateNewSaveGame();
		ControlContextManager.CreateControlContextManager();
		EngineLoop.Run(2);
		Player player = ReInput.players.GetPlayer(0);
		// Presses and releases UISubmit on the given controller, then compares A sprites, which
		// differ for each set, to check that the manager's current set is the named one.
		void Press(Controller from, string set)
		{
			player.SetButton("UISubmit", true, from);
			EngineLoop.Run(2);
			player.SetButton("UISubmit", false, from);
			Assert.Same(s_buttonSets[set].FindSpriteForInput("A"), ControlContextManager.Instance.ButtonSet.FindSpriteForInput("A"));
		}
		Assert.True(ControlContextManager.Instance.UsingMouseAndKeyboard);
		Press(ReInput.controllers.Keyboard, "MouseKeyboard");
		Joystick xboxOne = ReInput.ConnectJoystick("Controller (Xbox One For Windows)");
		Press(xboxOne, "XboxOne");
		ReInput.DisconnectJoystick(xboxOne);
		Press(ReInput.ConnectJoystick("Generic USB Joystick"), "Xbox360");
		Assert.False(ControlContextManager.Instance.UsingMouseAndKeyboard);

		SaveManager.Save.Options.m_P2Controls = P2Controls.Mouse;
		Press(ReInput.controllers.Keyboard, "Xbox360");
		Assert.False(ControlContextManager.Instance.UsingMouseAndKeyboard);
		Assert.Equal(ControllerType.Keyboard, ControlContextManager.Instance.ControllerType);
	}
}
