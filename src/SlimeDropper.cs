/*
 * Spawns floor slime through FloorSlimeManager for an Enemy taken from the parent or given by
 * SetEnemy. With _oneOff it drops slime once and destroys itself; otherwise it drops slime
 * whenever the idle enemy has moved more than _slimeDistance from the last drop.
 */
using UnityEngine;

public class SlimeDropper : MonoBehaviour {
	public bool _oneOff;
	private Enemy m_enemy;
	private Vector2 m_lastDropPlace;
	public float _slimeDistance = 2;

	// Use this for initialization
	void Start () 
	{
		if( m_enemy == null )
		{
			m_enemy = transform.parent.GetComponent<Enemy>();
		}
		// Starting 999 units away on each axis means the first idle frame normally drops slime at
		// once.
		m_lastDropPlace = Vector2.one * 999;
		if( _oneOff )
		{
			FloorSlimeManager.Instance.Spawn( transform.position, m_enemy );
			Destroy( gameObject );
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (!GameGlobals.Instance.IsPlaying())
        {
            return;
        }

        if ( m_enemy && m_enemy.State == Enemy.EnemyState.ES_idle)
		{
			if( Vector2.Distance( m_lastDropPlace, transform.position ) > _slimeDistance )
			{
				m_lastDropPlace = transform.position;
				FloorSlimeManager.Instance.Spawn(m_lastDropPlace, m_enemy);
			}
		}
	}

	public void SetEnemy( Enemy enemy )
	{
		m_enemy = enemy;
	}
}
