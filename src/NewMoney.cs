/*
 * Shows newly earned money dropping as coins into a jar that tracks progress toward the unlock
 * amount of the next locked map zone. SwitchOn reads the saved day, earnings and pending new
 * money, then picks the target jar, the coin count and the calendar and note texts, and starts the
 * "NewMoney" animation. Once MakeInteractive is called, Update spawns coins over m_totalDropTime,
 * and each landed coin calls CoinLanded to add its share and refill the jar. Button_Continue works
 * only while interactive: it commits the money to the save, fades the screen out and returns
 * control to the office.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using I2.Loc;
using TMPro;
using Menus;

public class NewMoney : MonoBehaviour {

	[Header("Handles")]
	[Space(5)]
	public CanvasGroup m_canvasGroup;
	public Office m_officeCode;
	public ControlContextButtonBar m_controlBar;

	[Space(5)]
	public Transform m_calendarMarkers;
	public Localize[] m_calendarComments;
	public Localize m_note;

	[Space(5)]
	public Transform m_targetAmountBackground;
	public Localize m_targetAmountLabelText;
	public TextMeshProUGUI m_targetAmountText;
	public TextMeshProUGUI m_currentAmountText;
	public Transform m_currentAmountPointer;

	public JobSelect m_jobSelect;
	public JarFill[] m_jars;
	public Transform m_coinHolder;

	[Header("Values")]
	[Space(5)]
	public float m_totalDropTime = 3f;

	[Space(10)]
	[Header("Debug")]
	[SerializeField] int m_debugCurrentDay = -1;

	public DropCoin m_coinPrefab;

	bool m_interactive = false;
	bool m_setupOnce = false;

	Animator m_animator;

	int m_currentAmount = 0;
	int m_previousTarget = 0;
	int m_targetAmount = 0;
	int m_totalCoins = 0;
	int m_amountPerCoin = 0;
	int m_finalTotal = 0;

	int m_currentCoin = 0;
	float m_coinDropTimer = 0f;
	int m_coinLandCounter = 0;

	/// <summary>
	/// 99 marks that no locked zone has been found yet; index 4 is the final jar, for which no
	/// coins drop and the pointer is moved off screen.
	/// </summary>
	int m_targetJar = 99;

	bool m_setup = false;

	float m_turnOnControlsTimer = 0f;

	public int m_dateMax = 0;
	public int m_noteMax = 0;


	float m_pointerStartX = 0f;


	// Use this for initialization
	void Start () {
		Setup();
	}
	
	// Update is called once per frame
	void Update () {

		UpdatePointerPosition();

		if ( m_interactive  ) {

			if ( m_currentCoin < m_totalCoins ) {

				m_coinDropTimer -= Time.deltaTime;

				if ( m_coinDropTimer <= 0f ) {

                    m_currentCoin++;

					DropCoin coin = Instantiate( m_coinPrefab, m_coinHolder.position, m_coinHolder.rotation );
					coin.transform.SetParent(m_coinHolder);
					// The coin is given the target jar and reports back through CoinLanded when it
					// lands.
					coin.Setup( this, m_jars[m_targetJar] );

					// Spreads the drops over the total time; for example 3 seconds and 10 coins
					// gives one coin every 0.3 seconds. The first coin drops at once because
					// MakeInteractive zeroes the timer.
					m_coinDropTimer = m_totalDropTime / (float)m_totalCoins;
				}
			}

			// This countdown runs alongside the coin drops, not after them, so controls can come
			// on while coins are still falling.
			if( m_turnOnControlsTimer > 0f ) {

				m_turnOnControlsTimer -= Time.deltaTime;

				if( m_turnOnControlsTimer <= 0f ) {

					m_controlBar.SetInteractive( true, false );

                }
			}
		}
	}

	public void SwitchOn() {

        Setup();

        m_interactive = false;

		m_controlBar.SetInteractive( false, true );

		int day = SaveManager.Save.SharedState.Day;

		if( m_debugCurrentDay != -1 ) {
			day = m_debugCurrentDay;
		}

		// Calendar markers, comments and the note are chosen only on the first SwitchOn; later
		// calls keep the same texts.
		if( !m_setupOnce ) {

			for( int i = 0; i < m_calendarMarkers.childCount; i++ ) {
				
				// Only days before the current day are shown, and the last of them is flagged; for
				// day 3, markers 0 to 2 are shown and marker 2 is flagged.
				if( i < day ) {
					m_calendarMarkers.GetChild(i).GetComponent<CalendarDayMarker>().SetUp( i == (day-1) );
				}
				else {
					m_calendarMarkers.GetChild(i).gameObject.SetActive(false);
				}
			}

			

			List<int> commentList = new List<int>();
			
			// Picks two distinct comment slots at random.
			while(commentList.Count < 2 ) {
				
				int commentIndex = Random.Range( 0, m_calendarComments.Length );
				
				if( !commentList.Contains( commentIndex )) {
					commentList.Add(commentIndex);
				}
			}

			m_dateMax = 0;
			
			string testTerm = string.Empty;
			string testValue = string.Empty;
			
			// Counts consecutive translated terms from UI_CALENDAR_00 upward, stopping at the
			// first missing or empty one, up to 50; m_dateMax ends as that count.
			for( int i = 0; i < 50; i++ ) {
				
				testTerm = "UI_CALENDAR_" + i.ToString("00");
				testValue = LocalizationManager.GetTranslation( testTerm );
				
				if( testValue == null ) {

					break;
				}
				else if( testValue == string.Empty ) {

					break;
				}
				else {
					m_dateMax = i + 1;
				}
			}

			Debug.Log("m_dateMax " + m_dateMax );


			List<int> usedNumbers = new List<int>();

			for( int i = 0; i < m_calendarComments.Length; i++ ) {
				
				if( commentList.Contains( i ) ) {
					
					// The integer Random.Range excludes its upper bound, so each chosen slot gets
					// a distinct term from 0 to m_dateMax-1.
					int rep = Random.Range(0, m_dateMax);
					while( usedNumbers.Contains(rep) ) {
						
						rep = Random.Range(0, m_dateMax);
					}

					usedNumbers.Add( rep );
					m_calendarComments[i].Term = "UI_CALENDAR_" + rep.ToString("00");
				}
				else {
					m_calendarComments[i].gameObject.SetActive(false);
				}
			}


			m_noteMax = 0;
			
			testTerm = string.Empty;
			testValue = string.Empty;
			
			for( int i = 0; i < 50; i++ ) {
				
				testTerm = "UI_NOTES_" + i.ToString("00");
				testValue = LocalizationManager.GetTranslation( testTerm );
				
				if( testValue == null ) {

					break;
				}
				else if( testValue == string.Empty ) {

					break;
				}
				else {
					m_noteMax = i + 1;
				}
			}

			Debug.Log("m_noteMax " + m_noteMax );

			// Same counting as for calendar terms, then one random note term is chosen.
			m_note.Term = "UI_NOTES_" + Random.Range( 0, m_noteMax ).ToString("00");
		}

		m_setupOnce = true;
		
		m_previousTarget = 0;

		m_targetJar = 99;

		// Walks zones in order. Each unlocked or pending zone raises the previous target, and the
		// first other zone sets the goal, with the jar index one below it. For example, if zones 0
		// and 1 are unlocked and zone 2 is locked, the range runs from zone 1's amount to zone 2's
		// amount in jar 1.
		var mapZones = m_jobSelect._mapZones;
		for( int i = 0; i < mapZones.Length; i++ ) {
			
			if( mapZones[i].WantsToUnlock() || mapZones[i].IsUnlocked() ) {

				m_previousTarget = mapZones[i]._unlockAmount;
			}
			else {

				m_targetAmount = mapZones[i]._unlockAmount;
				m_targetJar = i-1;
				Debug.Log(" next locked zone is " + mapZones[i]._environment );
				break;
			}
		}


		// If no zone is locked, all zones are unlocked, so use the final jar
		if( m_targetJar == 99 ) {
			m_targetJar = 4;
		}

		// A locked zone 0 gives jar -1, which is forced to jar 0 with a range of 0 up to zone 1's
		// amount.
		if( m_targetJar < 0 ) {
			
			Debug.LogWarning("Don't think you've ever opened the job map, so this shouldn't be possible except in debug");
			m_targetJar = 0;
			m_previousTarget = 0;
			m_targetAmount = mapZones[1]._unlockAmount;
		}

		Debug.Log("Target jar is " + m_targetJar );
		
		if( m_targetJar < 4 ) {
			// Centres the coin spawn point over the target jar and lines the goal label up with
			// it.
			m_coinHolder.SetParent( m_jars[m_targetJar].m_coinPos );
			m_coinHolder.localPosition = new Vector2(0f, m_coinHolder.localPosition.y );
			
			m_targetAmountBackground.position = new Vector2(m_coinHolder.position.x, m_targetAmountBackground.position.y);
		}

		// Starts from the saved earnings, before any new money is added.
		m_currentAmount = SaveManager.Save.SharedState.PlayerEmployee.Earnings;

		for( int i = 0; i < m_jars.Length; i++ ) {

			if( i == m_targetJar ) {

				m_jars[i].gameObject.SetActive(true);
				m_jars[i].SetFill( m_currentAmount, m_previousTarget, m_targetAmount );
			}
			else {
				m_jars[i].gameObject.SetActive(false);
			}
		}

		m_finalTotal = SaveManager.Save.SharedState.PlayerEmployee.Earnings + SaveManager.Save.SharedState.NewMoney;

		if( m_targetJar < 4 ) {
			
			m_targetAmountLabelText.Term = "UI_GOAL";
			m_targetAmountText.text = AWUtils.FormatMoney( m_targetAmount );
			m_currentAmountText.text = AWUtils.FormatMoney( m_currentAmount );
		}
		else {
			
			m_targetAmountLabelText.Term = "UI_TOTAL";
			m_targetAmountText.text = AWUtils.FormatMoney( m_finalTotal );
		}

		// One coin per 200 of new money, with at least 1. For example, 150 gives 1 coin of 150,
		// and 1099 gives 5 coins of 219.
		m_totalCoins = Mathf.Max( 1, SaveManager.Save.SharedState.NewMoney / 200 );
		m_amountPerCoin = SaveManager.Save.SharedState.NewMoney / m_totalCoins;

		Debug.Log("Safety check: NewMoney: " + SaveManager.Save.SharedState.NewMoney + " m_totalCoins: " + m_totalCoins + " m_amountPerCoin: " + m_amountPerCoin );

		// At the final jar no coins drop; MakeInteractive then uses the short 0.5 second controls
		// delay.
		if( m_targetJar == 4 ) {
			m_totalCoins = 0;
		}


		UpdatePointerPosition();


		m_canvasGroup.blocksRaycasts = true;
		m_canvasGroup.interactable = true;
		m_canvasGroup.gameObject.SetActive( true );
		m_canvasGroup.alpha = 1f;

		m_animator.enabled = true;
		m_animator.Play("NewMoney", -1, 0f);

	}
	public void CoinLanded() {

		if( AudioManager.Instance ) {

			AudioManager.Instance.PlayUIFallingCoin();
		}

		// Integer division can leave a remainder. The clamp and the snap on the last landed coin
		// make the display end exactly on earnings plus new money: in the 1099 case, five coins
		// sum to 1095, and the last one snaps the total to 1099.
		m_currentAmount += m_amountPerCoin;
		
		if( m_currentAmount > m_finalTotal) {
			m_currentAmount = m_finalTotal;
		}

		m_coinLandCounter++;
		if( m_coinLandCounter >= m_totalCoins ) {
			m_currentAmount = m_finalTotal;
		}

		m_currentAmountText.text = AWUtils.FormatMoney( m_currentAmount );

		m_jars[m_targetJar].SetFill( m_currentAmount, m_previousTarget, m_targetAmount );
		m_jars[m_targetJar].BounceJar();

	}

	/// <summary>
	/// Resets the drop counters so that Update starts dropping coins again from zero.
	/// </summary>
	public void MakeInteractive() {
		
		m_interactive = true;

		m_currentCoin = 0;
		m_coinDropTimer = 0f;
		m_coinLandCounter = 0;

		if( m_totalCoins == 0 ) {
			m_turnOnControlsTimer = 0.5f;
		}
		else {
			m_turnOnControlsTimer = 2f;
		}

	}
	public void Button_Continue() {

		// Presses are ignored until MakeInteractive has run, and again once closing starts.
		if( !m_interactive ) {
			return;
		}

		StartClose();
	}
	
	void Setup() {

		// Start and SwitchOn both call this, so whichever runs first does the one-time
		// initialisation.
		if( m_setup ) {
			return;
		}

		m_animator = m_canvasGroup.GetComponent<Animator>();
		m_canvasGroup.alpha = 0f;
		m_canvasGroup.interactable = false;
		m_canvasGroup.blocksRaycasts = false;

		RectTransform rect = m_canvasGroup.GetComponent<RectTransform>();
		rect.offsetMin = Vector2.zero;
		rect.offsetMax = Vector2.zero;
		rect.localScale = Vector3.one;
		
		m_interactive = false;

		m_canvasGroup.gameObject.SetActive(false);
		m_controlBar.SetInteractive( false, true );

		// The pointer keeps this X for good, while UpdatePointerPosition makes its Y follow the
		// jar's CoinTopY.
		m_pointerStartX = m_currentAmountPointer.position.x;

		m_setup = true;

	}

	void UpdatePointerPosition() {

		if( m_targetJar >= 0 && m_targetJar < 4 ) {
			m_currentAmountPointer.position = new Vector2( m_pointerStartX, m_jars[m_targetJar].CoinTopY );
		}
		else {
			m_currentAmountPointer.position = new Vector2( 0f, -1000f );
		}
		
	}

	void StartClose() {

		// Pending money is moved into earnings and cleared before zone unlocking is checked and
		// the save is requested, so a repeat press while closing finds m_interactive false.
		SaveManager.Save.SharedState.PlayerEmployee.AddEarnings( SaveManager.Save.SharedState.NewMoney );
		SaveManager.Save.SharedState.NewMoney = 0;

		m_jobSelect.CheckZoneUnlocking();

        SaveManager.RequestSave( true );

		
		if( m_animator ) {
			m_animator.enabled = false;
		}

		// TurnOff runs after the 0.5 second fade and hands control back to the office.
		m_canvasGroup.DOFade( 0f, 0.5f ).OnComplete( TurnOff );

		m_canvasGroup.interactable = false;
		m_canvasGroup.blocksRaycasts = false;
		m_interactive = false;
	}


	void TurnOff() {

		m_officeCode.ReturnedFromOtherScreen();

		m_canvasGroup.gameObject.SetActive( false );
	}

}
