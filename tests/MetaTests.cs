using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Manager;
using Menus;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MetaTests
{
	static readonly List<string> s_problems = new List<string>();
	static GameObject s_assets;

	static void OnLog(string condition, string stackTrace, LogType type)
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

	// A prompt of a control bar as the scenes build it: the mouse button, the pad prompt and its image.
	static ControlContextButton Button(string name, Component parent)
	{
		ControlContextButton button = Place<ControlContextButton>(name, parent.transform);
		button.gameObject.AddComponent<CanvasGroup>();
		Place<RectTransform>("Button", button.transform);
		Place<Image>("Image", Place<RectTransform>("Controller", button.transform));
		return button;
	}

	// Fills each unset public reference to a panel, text, image, animator or prompt with a blank
	// child named after the field, as the scene's own placeholders; other references stay to the caller.
	static T Fill<T>(T component) where T : Component
	{
		foreach (FieldInfo field in typeof(T).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			Type type = field.FieldType;
			Transform parent = component.transform;
			if (field.GetValue(component) as UnityEngine.Object != null)
			{
				continue;
			}
			if (type == typeof(ControlContextButton))
			{
				field.SetValue(component, Button(field.Name, component));
			}
			else if (type == typeof(ControlContextButtonBar))
			{
				ControlContextButtonBar bar = Place<ControlContextButtonBar>(field.Name, parent);
				bar.gameObject.AddComponent<CanvasGroup>();
				Button("Prompt", bar);
				field.SetValue(component, bar);
			}
			else if (type == typeof(GameObject) || type == typeof(Transform))
			{
				RectTransform made = Place<RectTransform>(field.Name, parent);
				field.SetValue(component, type == typeof(GameObject) ? made.gameObject : made);
			}
			else if (new[] { typeof(RectTransform), typeof(CanvasGroup), typeof(TextMeshProUGUI), typeof(Image), typeof(Animator), typeof(TMP_InputField), typeof(I2.Loc.Localize) }.Contains(type))
			{
				GameObject made = Place<RectTransform>(field.Name, parent).gameObject;
				field.SetValue(component, made.GetComponent(type) ?? made.AddComponent(type));
			}
		}
		return component;
	}

	// A prefab handed in as the engine's asset: it sits under the inactive holder, so only copies live.
	static GameObject HandIn(string path)
	{
		GameObject prefab = new GameObject(path);
		prefab.transform.SetParent(s_assets.transform);
		Resources.AddAsset(path, prefab);
		return prefab;
	}

	static void Wait(Func<bool> done, int frames = 300)
	{
		for (int i = 0; i < frames && !done(); i++)
		{
			EngineLoop.RunFrame();
		}
		Assert.True(done());
	}

	static void InScene(string name)
	{
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(name));
	}

	// The start with what the boot, cutscene and ticker scenes hold; returns the game manager.
	static GameManager StartUp()
	{
		EngineLoop.Reset();
		Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "meta-" + Guid.NewGuid()));
		s_problems.Clear();
		Application.logMessageReceived -= OnLog;
		Application.logMessageReceived += OnLog;
		EnginePlayer.LoadFirstScene();
		EngineLoop.Run(5);
		s_assets = new GameObject("Assets");
		s_assets.SetActive(false);
		HandIn("ControllerButtonSets/MouseKeyboard").AddComponent<ControllerButtonSet>().Buttons = new ControllerButtonImagePair[0];

		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("SteamRichPresence").AddComponent<SteamRichPresence>();
		Place<Animator>("Animation", Place<CanvasGroup>("SaveIcon").transform).transform.parent.gameObject.AddComponent<SaveIcon>();
		InScene("Cutscenes");
		CutsceneManager cutscenes = Fill(Place<CutsceneManager>("CutsceneManager"));
		cutscenes.gameObject.AddComponent<CanvasGroup>();
		cutscenes.m_ghostWipeToBlack.gameObject.AddComponent<CanvasGroup>();
		cutscenes.m_ghostMask.gameObject.AddComponent<CanvasGroup>();
		cutscenes.m_ghostMask.gameObject.AddComponent<Mask>();
		cutscenes.m_blackForegroundCanvasGroup.gameObject.AddComponent<Image>();
		cutscenes.m_cutsceneSkipButton = Button("Skip", cutscenes).gameObject.AddComponent<CutsceneSkipButton>();
		cutscenes.m_officeBackgrounds = new[] { Place<Image>("Office", cutscenes.transform), Place<Image>("Wrecked", cutscenes.transform) };
		cutscenes.m_officeProps = new[] { Place<Image>("Prop", cutscenes.transform) };
		InScene("ChallengeTicker");
		ChallengeTicker ticker = Place<ChallengeTicker>("ChallengeTicker");
		ticker.gameObject.AddComponent<CanvasGroup>();
		ticker.m_challengeInfo = ChallengeCard("Card", ticker);
		foreach (string term in new[] { "CHALLENGE_KILL_GHOSTS", "CHALLENGE_CLEAR_ROOM", "CHALLENGE_CLEAR_FLOOR", "CHALLENGE_COMPLETE_JOBS", "CHALLENGE_USE_ITEMS" })
		{
			I2.Loc.LocalizationManager.AddTerm(term, term + " {0}");
		}
		I2.Loc.LocalizationManager.AddTerm("UI_CHALLENGE_COMPLETE", "Complete!");
		EngineLoop.Run(2);
		return UnityEngine.Object.FindObjectOfType<GameManager>();
	}

	// The start, to the office of a user who has played six jobs (the save is theirs on disk,
	// history adds to it), through the title's save-slot menu. Returns the office once its menu is up.
	static Office StartInOffice(Action history)
	{
		GameManager manager = StartUp();
		SaveManager.SetSaveSlot(1);
		SaveManager.Load();
		StatManager.Instance.RegisterMonthStarted();
		for (int job = 0; job < 6; job++)
		{
			StatManager.Instance.RegisterJobStarted(JobEnvironment.Office);
			StatManager.Instance.RegisterJobPassed(90f, JobEnvironment.Office);
		}
		SaveManager.Save.SharedState.Day = 7;
		SaveManager.Save.Cutscenes.m_playedScenes.AddRange(new[] { Cutscenes.Four_Jobs_Complete, Cutscenes.Job_Passed });
		history();
		SaveManager.RequestSave();
		EngineLoop.RunFrame();
		SaveManager.Save = null;

		// The title set: its audio scene and the save-slot menu, which the title activates.
		manager.ChangeScene(Scenes.Title);
		Wait(() => SceneManager.GetSceneByName("CharSelect").isLoaded);
		InScene("Audio");
		AudioManager audio = new GameObject("AudioManager").AddComponent<AudioListener>().gameObject.AddComponent<AudioManager>();
		Place<DarkTonic.MasterAudio.PlaylistController>("PlaylistController", audio.transform);
		InScene("CharSelect");
		CharSelect select = Fill(Place<CharSelect>("CharSelect"));
		select._namingContextBars = new ControlContextButtonBar[0];
		select._confirmDialogue = Fill(Place<CanvasGroup>("Confirm", select.transform).gameObject.AddComponent<ConfirmDialogue>());
		SaveSlotSelect slot = Fill(Place<Image>("Slot1", select._slotSelectScreen.transform).gameObject.AddComponent<SaveSlotSelect>());
		slot._saveSlot = 1;
		slot._charSelect = select;
		slot._deleteButton = Place<Button>("Delete", slot.transform).gameObject.AddComponent<SaveSlotDelete>();
		slot._deleteButton.gameObject.AddComponent<Image>();
		select._saveSlots = new[] { slot };
		EngineLoop.RunFrame();
		select.Activate();
		EngineLoop.Run(40);
		slot.OnSelect();
		Wait(() => SceneManager.GetSceneByName("JobSelect").isLoaded);

		InScene("JobSelect");
		Office office = PlaceOffice();
		Wait(() => office.State == Office.FrontEndState.Menu);
		return office;
	}

	static SimpleChallengeInfo ChallengeCard(string name, Component parent)
	{
		SimpleChallengeInfo card = Fill(Place<SimpleChallengeInfo>(name, parent.transform));
		card._background.sizeDelta = new Vector2(400, 40);
		card.m_rewardTypes = new[] { new GameObject("Cash"), new GameObject("Tokens") };
		return card;
	}

	// The office scene: the menu with its four items, the job map (not under test, so asleep) and
	// the challenge board and gallery it opens.
	static Office PlaceOffice()
	{
		Office office = Fill(Place<Office>("Office"));
		office.m_extraLeftButtons = office.m_extraRightButtons = new ControlContextButton[0];
		office.m_buttonBars = new[] { office.m_selectButton.gameObject.AddComponent<ControlContextButtonBar>() };
		foreach (OfficeMenuItemID id in new[] { OfficeMenuItemID.Gallery, OfficeMenuItemID.Map, OfficeMenuItemID.Handbook, OfficeMenuItemID.Challenges })
		{
			Place<OfficeMenuItem>(id.ToString(), office.m_menuOptionRoot).ItemID = id;
		}
		office.m_background.sizeDelta = office.m_foreground.sizeDelta = new Vector2(2400, 1080);
		office.m_cutsceneOfficeBackground = Fill(Place<CutsceneOfficeBackground>("OfficeArt", office.transform));
		office.m_jobSelectCode = Place<JobSelect>("JobSelect", office.transform);
		office.m_jobSelectCode.enabled = false;
		office.m_jobSelectCode._mapZones = new JobMapZone[0];

		Challenges challenges = office.m_challengesCode = Fill(Place<Challenges>("Challenges", office.transform));
		challenges.m_officeCode = office;
		challenges._challenges = Enumerable.Range(0, 3).Select(i => ChallengeCard("Challenge" + i, challenges)).ToArray();

		Gallery gallery = office.m_galleryCode = Fill(Place<Gallery>("Gallery", office.transform));
		gallery.m_officeCode = office;
		gallery.m_curtain = Place<Animator>("Curtain", gallery.transform).gameObject.AddComponent<GalleryCurtain>();
		gallery.m_curtain.m_gallery = gallery;
		gallery.m_cost = new[] { Place<TextMeshProUGUI>("Cost", gallery.transform) };
		gallery.m_frame = new[] { Place<Image>("FramePortrait", gallery.transform), Place<Image>("FrameLandscape", gallery.transform) };
		gallery.m_imageBackground = new[] { Place<Image>("BackPortrait", gallery.transform), Place<Image>("BackLandscape", gallery.transform) };
		gallery.m_textBackgrounds = new Sprite[2];
		return office;
	}

	// The engine's part of a cutscene: the ghost wipe's end event, the load, and the timeline's end.
	static void PlayCutscene()
	{
		CutsceneManager.Instance.WipeFinished();
		Wait(() => CutsceneManager.Instance.CutscenePlaying);
		UnityEngine.Object.FindObjectOfType<Cutscene>().AnimationEvent();
		Wait(() => CutsceneManager.Instance.CutsceneFinished && !CutsceneManager.Instance.CutscenePlaying, 120);
		EngineLoop.Run(2);
	}

	[Fact]
	public void AStatMovesARolledChallengeAndClaimingItPaysOnceAndRollsAnother()
	{
		Office office = StartInOffice(() => { });
		HandIn("Cutscenes/Challenge_intro").AddComponent<Cutscene>();
		HandIn("Cutscenes/First_Challenge_Complete").AddComponent<Cutscene>();
		Challenges board = office.m_challengesCode;

		// The first visit plays the board's intro, after which three challenges are rolled.
		office.Button_SelectNow((int)OfficeMenuItemID.Challenges);
		PlayCutscene();
		board.AnimationFinished();
		List<Challenge> rolled = ChallengeManager.Instance.GetAllChallenges().ToList();
		Assert.Equal(new[] { ChallengeType.CompleteJob, ChallengeType.ClearFloors, ChallengeType.UseItem }, rolled.Select(c => c.type));
		Assert.Equal("0 / 4", board._challenges[0]._progressText.text);
		Assert.False(board._challenges[2].m_claimObject.activeSelf);
		board.Button_Back();
		Wait(() => office.State == Office.FrontEndState.Menu);

		// Next jobs: one more passed, and the seven items used that finish the third challenge.
		StatManager.Instance.RegisterJobPassed(80f, JobEnvironment.Office);
		Assert.Equal("1 / 4", ChallengeTicker.Instance.m_challengeInfo._progressText.text);
		for (int i = 0; i < 7; i++)
		{
			StatManager.Instance.RegisterItemUsed(PickupID.Coffee);
		}
		Assert.True(ChallengeManager.Instance.AreAnyChallengesReadyToCollect());

		// Back on the board (its first claim has a cutscene of its own) the finished one is claimed;
		// a second click while it slides away is ignored.
		office.Button_SelectNow((int)OfficeMenuItemID.Challenges);
		PlayCutscene();
		board.AnimationFinished();
		Assert.True(board._challenges[2].m_claimObject.activeSelf);
		Assert.Equal("Complete!", board._challenges[2]._progressText.text);
		board.OnClickChallenge(2);
		board.OnClickChallenge(2);
		EngineLoop.Run(150);

		Assert.Equal(rolled[2].rewardValue, SaveManager.Save.SharedState.Tokens);
		Assert.Equal(1, StatManager.Instance.GetChallengesCompleted());
		Challenge replacement = ChallengeManager.Instance.GetChallengeInfo(2);
		Assert.False(replacement.flaggedAsCompleted);
		Assert.NotEqual(rolled[2].type, replacement.type);
		Assert.False(board._challenges[2].m_claimObject.activeSelf);

		// The save on disk holds the reward, the new challenge and the first one's progress.
		SaveManager.Load();
		Assert.Equal(rolled[2].rewardValue, SaveManager.Save.SharedState.Tokens);
		Assert.Equal(1f, ChallengeManager.Instance.GetChallengeInfo(0).progress);
		Assert.Equal(replacement.id, ChallengeManager.Instance.GetChallengeInfo(2).id);
		Assert.Equal(1, StatManager.Instance.GetChallengesCompleted());
		Assert.Empty(s_problems);
	}

	[Fact]
	public void BuyingArtTakesTheTokensAndSavesAndWithoutEnoughNothingChanges()
	{
		Office office = StartInOffice(() => SaveManager.Save.SharedState.Tokens = 5);
		I2.Loc.LocalizationManager.AddTerm("UI_GALLERY_NEED_MONEY", "Needs {0} tokens");
		Gallery gallery = office.m_galleryCode;
		Sprite art = new Sprite { rect = new Rect(0, 0, 400, 200) };
		gallery.m_items = new[] { new GalleryItem { image = art, landscape = true, cost = 3 }, new GalleryItem { cost = 8 } };
		gallery.m_imageBackground[1].rectTransform.sizeDelta = new Vector2(800, 600);

		office.Button_SelectNow((int)OfficeMenuItemID.Gallery);
		EngineLoop.Run(40);
		Assert.Equal("5", gallery.m_playerTokens.text);
		gallery.Button_Buy();
		Assert.Equal(2, SaveManager.Save.SharedState.Tokens);
		Assert.Equal(new[] { 0 }, SaveManager.Save.ConceptArt.m_boughtConcept);
		// The curtain's animation events swap the art in while it is drawn, then hand control back.
		gallery.m_curtain.SwapArtwork();
		gallery.m_curtain.AnimationComplete();
		EngineLoop.Run(2);
		Assert.Equal("2", gallery.m_playerTokens.text);
		Assert.Same(art, gallery.m_image.sprite);
		Assert.Equal(new Vector2(800, 400), gallery.m_image.rectTransform.sizeDelta);

		// The next piece costs more than is left: it is refused and the save stays as it was.
		gallery.Button_Right();
		Assert.Equal("Needs 8 tokens", gallery.m_description.text);
		gallery.Button_Buy();
		EngineLoop.Run(2);
		Assert.Equal(2, SaveManager.Save.SharedState.Tokens);
		Assert.Equal(new[] { 0 }, SaveManager.Save.ConceptArt.m_boughtConcept);
		SaveManager.Load();
		Assert.Equal(2, SaveManager.Save.SharedState.Tokens);
		Assert.Equal(new[] { 0 }, SaveManager.Save.ConceptArt.m_boughtConcept);
		Assert.Empty(s_problems);
	}

	// A close-up of the handbook: a panel with its backdrop and animator, off until the book is set up.
	static T Closeup<T>(string name, Component parent) where T : Component
	{
		GameObject panel = Place<CanvasGroup>(name, parent.transform).gameObject;
		panel.AddComponent<Image>();
		panel.AddComponent<Animator>();
		panel.SetActive(false);
		return Fill(panel.AddComponent<T>());
	}

	// The handbook scene, as the office loads it: the enemy and pickup data it reads, and the book
	// with one page holding one enemy's listing, its tab, the close-ups and the name entry.
	static Handbook PlaceHandbook()
	{
		InScene("Handbook");
		HandIn("Buzznessman");
		EnemyManager enemies = new GameObject("EnemyManager").AddComponent<EnemyManager>();
		EnemyTypeData buzznessman = new EnemyTypeData { type = EnemyType.Buzznessman, prefabName = "Buzznessman" };
		typeof(EnemyManager).GetField("typeData", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(enemies, new[] { buzznessman });
		// The item close-ups read the pickups' data.
		new GameObject("PickupManager").AddComponent<PickupManager>();

		Handbook book = Fill(Place<Handbook>("Handbook"));
		book._leftButtons = new[] { Button("PageLeft", book._buttonBar) };
		book._rightButtons = new[] { Button("PageRight", book._buttonBar) };
		book._pageTurn = Place<Animator>("PageTurn", book.transform).gameObject.AddComponent<HandbookPageTurn>();
		book._handBits = new[] { Place<Image>("Hand", book.transform) };
		book._nameEntry = Fill(Place<CanvasGroup>("NameEntry", book.transform).gameObject.AddComponent<NameEntry>());

		HandbookTab tab = Place<Image>("EnemiesTab", book._tabsHolder).gameObject.AddComponent<HandbookTab>();
		HandbookPage page = Fill(Place<HandbookPage>("Enemies", book.transform));
		page.m_turnOffForThisPage = new GameObject[0];
		page._startTab = tab;
		tab._startPage = page;
		HandbookEnemyListing listing = Fill(Place<HandbookEnemyListing>("Buzznessman", page.m_leftPage.transform));
		listing._enemyType = EnemyType.Buzznessman;
		Place<Button>("Button", listing.transform);
		listing._frameSprites = listing._maskSprites = new Sprite[1];
		listing._closeupPosition = new HandbookEnemyCloseUpPositionData();
		listing._skeletonGraphics = new[] { Place<Spine.Unity.SkeletonGraphic>("Ghost", listing._seenEnemy.transform) };
		listing._skeletonGraphics[0].startingAnimation = "idle";
		page._elementsToSetup = new HandbookElement[] { listing };
		book._pages = new[] { page };
		book._tabs = new[] { tab };

		HandbookEnemyCloseup enemy = book._enemyCloseup = Closeup<HandbookEnemyCloseup>("EnemyCloseup", book);
		enemy._visuals = new[] { Place<Spine.Unity.SkeletonGraphic>("Ghost", enemy._enemyHolder) };
		Place<Scrollbar>("Scrollbar", enemy.transform);
		enemy._nameEntry = book._nameEntry;
		book._itemCloseup = Closeup<HandbookItemCloseup>("ItemCloseup", book);
		book._achievementCloseup = Closeup<HandbookAchievementCloseup>("AchievementCloseup", book);
		return book;
	}

	// Opens the book from the office menu and lets the cover's animation end.
	static void OpenHandbook(Office office, Handbook book, bool intro)
	{
		office.Button_SelectNow((int)OfficeMenuItemID.Handbook);
		Assert.Equal(Office.FrontEndState.Handbook, office.State);
		if (intro)
		{
			PlayCutscene();
		}
		book._pageTurn.TransitionComplete();
		Assert.True(book.IsInteractive);
	}

	// Leaves by the back prompt and lets the cover's closing animation end.
	static void LeaveHandbook(Office office, Handbook book)
	{
		book.Button_Back();
		book._pageTurn.TransitionComplete();
		Wait(() => office.State == Office.FrontEndState.Menu);
		EngineLoop.Run(2);
	}

	[Fact]
	public void AnOpenedEntryIsSeenARenameIsKeptAndLeavingAfterAChangeSaves()
	{
		Office office = StartInOffice(() => StatManager.Instance.RegisterEnemyKilled("ENEMY_BUZZNESSMAN", false, JobEnvironment.Office));
		HandIn("Cutscenes/Handspook_Intro").AddComponent<Cutscene>();
		I2.Loc.LocalizationManager.AddTerm("ENEMY_BUZZNESSMAN", "Buzznessman");
		I2.Loc.LocalizationManager.AddTerm("UI_CHARACTER_LIMIT", "{0} letters at most");
		I2.Loc.LocalizationManager.AddTerm("UI_HANDBOOK_ENEMY_AKA", "aka {0}");
		Wait(() => SceneManager.GetSceneByName("Handbook").isLoaded);
		Handbook book = PlaceHandbook();
		HandbookEnemyListing listing = book.GetComponentInChildren<HandbookEnemyListing>(true);
		HandbookEnemyCloseup closeup = book._enemyCloseup;
		EngineLoop.RunFrame();

		// The first visit plays the handbook's intro; the enemy caught is listed by name, as new.
		OpenHandbook(office, book, true);
		Assert.Equal("Buzznessman", listing._nameText.text);
		Assert.True(listing._newStamp.activeSelf);
		listing.Pressed();
		Assert.False(listing._newStamp.activeSelf);
		Assert.Equal("1", closeup._killsText.text);
		Assert.Contains(EnemyType.Buzznessman, SaveManager.Save.HandbookSeen.m_enemy);
		closeup.Button_Back();
		Assert.True(book.IsInteractive);
		LeaveHandbook(office, book);
		SaveManager.Load();
		Assert.Contains(EnemyType.Buzznessman, SaveManager.Save.HandbookSeen.m_enemy);

		// Next visit: the entry renamed through the name entry, which offers the name shown.
		OpenHandbook(office, book, false);
		listing.Pressed();
		closeup.Button_Rename();
		Assert.Equal("Buzznessman", book._nameEntry.m_placeholder.text);
		Assert.Equal("14 letters at most", book._nameEntry.m_characterLimit.text);
		book._nameEntry.UI_NameEntryFinished("Suit Spook");
		Assert.Equal("Suit Spook", closeup._nameText.text);
		Assert.Equal("aka Buzznessman", closeup._originalNameText.text);
		Assert.Equal("Suit Spook", listing._nameText.text);
		closeup.Button_Back();
		LeaveHandbook(office, book);
		SaveManager.Load();
		EnemyNickname name = Assert.Single(SaveManager.Save.Nicknames.m_names);
		Assert.Equal(EnemyType.Buzznessman, name.id);
		Assert.Equal("Suit Spook", name.nickname);
		Assert.Empty(s_problems);
	}

	[Fact]
	public void ChallengesNeverRepeatOneInFourPaysTokensAndAFinishedOneStaysFinished()
	{
		StartUp();
		SaveManager.SetSaveSlot(2);
		SaveManager.Load();
		SaveManager.Save.Cutscenes.m_playedScenes.Add(Cutscenes.Challenge_intro);
		SaveManager.Instance.SlotHasBeenSelected = true;
		EngineLoop.RunFrame();
		ChallengeManager challenges = ChallengeManager.Instance;
		Assert.True(challenges.ChallengesActive);
		Assert.Equal(3, challenges.GetAllChallenges().Count);

		// With the office alone unlocked there are five kinds and no environments: a sixth is refused.
		for (int i = 0; i < 100; i++)
		{
			challenges.CreateChallenge(-1);
		}
		List<Challenge> all = challenges.GetAllChallenges();
		Assert.Equal(5, all.Select(c => c.type).Distinct().Count());
		Assert.Equal(5, all.Count);
		Assert.Equal(new[] { 2 }, Enumerable.Range(0, 5).Where(i => all[i].rewardType == ChallengeReward.Tokens));
		Assert.InRange(all[2].rewardValue, 2, 10);
		Assert.All(all.Where(c => c.rewardType == ChallengeReward.Cash), c => Assert.Equal(0, c.rewardValue % 100));

		// While the ticker shows one update a second is refused, and a finished challenge stays put.
		int jobs = all.FindIndex(c => c.type == ChallengeType.CompleteJob);
		int items = all.FindIndex(c => c.type == ChallengeType.UseItem);
		StatManager.Instance.RegisterJobPassed(60f, JobEnvironment.Office);
		StatManager.Instance.RegisterItemUsed(PickupID.Coffee);
		Assert.Equal(25f, all[jobs].nextProgressMarker);
		Assert.Equal(1f, all[items].nextProgressMarker);
		for (int i = 0; i < 10; i++)
		{
			StatManager.Instance.RegisterItemUsed(PickupID.Coffee);
		}
		Assert.True(all[items].flaggedAsCompleted);
		Assert.Equal(all[items].target, all[items].progress);
		Assert.Empty(s_problems);
	}
}
