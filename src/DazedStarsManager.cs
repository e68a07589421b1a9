using UnityEngine;

/// <summary>
/// Makes the dazed stars for enemies and keeps them under this object.
/// </summary>
public class DazedStarsManager : MonoBehaviour
{
    public static DazedStarsManager Instance;

    public DazedStars m_starsPrefab;

    private void Awake()
    {
        if ((bool)Instance && Instance != this)
        {
            DestroyImmediate(gameObject);
            return;
        }

        Instance = this;
    }

    /// <summary>
    /// The stars sit on the enemy's stars position, or on the enemy itself if it has none.
    /// </summary>
    public DazedStars Spawn(Enemy enemy)
    {
        Transform target = enemy.starsPosition ? enemy.starsPosition : enemy.transform;

        DazedStars stars = Instantiate(m_starsPrefab, target.position, transform.rotation);
        stars.transform.SetParent(transform);
        stars.SetTarget(target);

        return stars;
    }
}
