using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class DropCoin : MonoBehaviour
{
    [Header("Handles"), Space(5)]
    public Sprite[] m_coinSprites;

    [Header("Values"), Space(5)]
    public float m_speed;
    /// Private Members
    JarFill m_jarFill;

    NewMoney m_newMoney;
    public float m_speedVariationMax = 1.1f;
    public float m_horizontalVariation = 5;
    // Start is called before the first frame update
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Falls straight down in world space at m_speed units per second.
        transform.position = new Vector2(transform.position.x, transform.position.y - (m_speed * Time.deltaTime));
        // CoinTopY is kept up to date by the jar's top layer, so the coin lands on the current
        // fill height rather than a fixed floor.
        if (transform.position.y < m_jarFill.CoinTopY)
        {
            // Report the landing before destroying, since this object is gone after this frame.
            m_newMoney.CoinLanded();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Setup the Coin for moving into a jar, picks a sprite and sets the initial position above the jar
    /// </summary> 
    public void Setup(NewMoney newMoney, JarFill jarFill)
    {
        m_newMoney = newMoney;
        m_jarFill = jarFill;
        // Float Random.Range is inclusive, so speed is scaled by a factor between 1 and
        // m_speedVariationMax, e.g. 1.0 to 1.1.
        m_speed *= Random.Range(1, m_speedVariationMax);
        // Gives an x offset in [-m_horizontalVariation, +m_horizontalVariation], e.g. -5 to 5, at
        // the spawn parent's height.
        transform.localPosition = new Vector2(Random.Range(0, m_horizontalVariation * 2) - m_horizontalVariation, 0);
        transform.localScale = Vector3.one;
        GetComponent<Image>().sprite = m_coinSprites[Random.Range(0, m_coinSprites.Length)];
    }
}
