/*
 * Shows a row of heart icons for the player's lives and parks the row beside the player for a
 * while whenever lives change. Initialise must run first: it caches the RectTransform and sets the
 * resting scale that the later calls rely on, then creates one heart per life. TurnOff, AddHeart
 * without delay and LoseHeart all extend one shared follow timer. While that timer runs,
 * LateUpdate pins the HUD under the player; when it expires, the row tweens back to its anchored
 * spot and resting scale. Only one Instance is kept, and any later copy destroys itself in Awake.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PlayerLivesHUD : MonoBehaviour
{

	public static PlayerLivesHUD Instance;

    public GameObject lifePrefab;

    //Follow Player
    private RectTransform m_rectTransform;
    public float DamageFollowTime = 4.0f;
    public float AddHeartFollowTime = 4.0f;
    public float LoseHeartFollowTime = 4.0f;
    private float m_followTime;
    public bool FollowingPlayer { get; private set; }
    private float m_width;

    private Vector3 m_standardScale;

    private void Awake()
    {
        if (Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }
        Instance = this;
    }

    void Start()
    {
    }

    //follow the player while the follow timer runs
    void LateUpdate()
    {
        if (m_followTime > 0)
        {
            transform.localScale = Vector3.one;
            // Moves the HUD down by a quarter of its own height so the row sits just under the
            // player. The next line zeroes the local z so the row stays on the canvas plane.
            transform.position = PlayerControls.Instance.transform.position - new Vector3(0, m_rectTransform.rect.height * 0.25f, 0);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 0);

            m_followTime -= Time.deltaTime;
            if (m_followTime <= 0)
            {
                FollowingPlayer = false;
                // Returns the row to half its width times the 0.75 resting scale, the same x that
                // UpdateSizePosition sets. Meanwhile the scale tweens back from the full size of 1
                // used while following.
                m_rectTransform.DOAnchorPos(new Vector2(m_width * 0.75f / 2,0), 1f);
                m_rectTransform.DOScale(m_standardScale, 1f);
            }
        }
    }

    private List<PlayerLife> lives = new List<PlayerLife>();

    public void Initialise(int maxLives)
    {
        if (!m_rectTransform)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }

        m_standardScale = new Vector3(0.75f, 0.75f, 1.0f);
        m_rectTransform.localScale = m_standardScale;

        for(int i = 0; i < maxLives; i++)
        {
            AddHeart(true);
        }
    }

    public void TurnOn(int index)
    {
        if (index < lives.Count)
        {
            lives[index].TurnOn(false);
        }
    }

    public void TurnOff(int index)
    {
        if (index < lives.Count)
        {
            lives[index].TurnOff();
        }

        // Kills any return tween still running, so its scale change does not fight the full-size
        // following that restarts here.
        m_rectTransform.DOKill();
        StartFollowingPlayer(DamageFollowTime);
    }

    public void AddHeart(bool delay)
    {
        GameObject life = Instantiate(lifePrefab, Vector3.zero, transform.rotation);
        life.transform.SetParent(transform);
        PlayerLife playerLife = life.GetComponent<PlayerLife>();
        playerLife.SetIndex(lives.Count, delay);
        lives.Add(playerLife);

        UpdateSizePosition();
        // Hearts created by Initialise pass delay as true, so filling the row at start does not
        // make it follow the player.
        if (delay == false)
        {
            StartFollowingPlayer(AddHeartFollowTime);
        }
    }

    public void LoseHeart() 
    {
        // Expects at least one heart and removes the last one, which keeps the list indices
        // matching the indices given by SetIndex.
        PlayerLife life = lives[lives.Count - 1];
        life.Remove();
        lives.RemoveAt(lives.Count - 1);

        StartFollowingPlayer(LoseHeartFollowTime);
    }

    public void UpdateSizePosition() 
    {
        // Width is 80 for the first heart plus 60 for each further heart. For example, 3 lives
        // give 2*60 - 10 + 90 = 200.
        m_width = (lives.Count - 1) * 60.0f - 10.0f + 90.0f;
        m_rectTransform.sizeDelta = new Vector2(m_width, m_rectTransform.sizeDelta.y);
        // Sets x to half the scaled width, which keeps the left edge at the anchor. For example,
        // 200 wide at scale 0.75 gives 75.
        m_rectTransform.anchoredPosition = new Vector2(m_width * m_rectTransform.localScale.x/2, m_rectTransform.anchoredPosition.y);
    }

    public void GameOver()
    {
        foreach(PlayerLife life in lives)
        {
            life.GameOver();
        }
    }

    private void StartFollowingPlayer(float time)
    {
        FollowingPlayer = true;
        // Only lengthens the timer. With 4 seconds left, a call asking for 2 keeps the 4.
        if (m_followTime < time) 
        {
            m_followTime = time;
        }
    }
}
