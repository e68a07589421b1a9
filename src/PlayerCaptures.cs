/*
 * Tallies captures and cash per enemy type in two parallel arrays indexed by the EnemyType value,
 * then builds a CaptureRecord list for the types with at least one capture, in enum order.
 */
using System.Collections.Generic; 
using UnityEngine;

public class PlayerCaptures
{
	private int[]	_counts;	// count captures by EnemyType
	private int[]	_money;		// count money by EnemyType
	
	public PlayerCaptures()
	{
		// 60 slots, so every EnemyType cast to int must lie in 0..59 or OnCapture throws.
		_counts = new int[ 60 ];
		_money = new int[ 60 ];
	}

	public void OnCapture( EnemyType enemyType, int cashValue )
	{
		_counts[(int) enemyType]++;
		_money[(int) enemyType] += cashValue;
	}

	public List<CaptureRecord> CreateLog()
	{
		List<CaptureRecord> list = new List< CaptureRecord >();
		for (int i = 0; i < _counts.Length; i++)
		{
			if ( _counts[i] > 0 )
			{
				EnemyTypeData enemyTypeData = EnemyManager.Instance.GetEnemyTypeData( (EnemyType)i );
				
				CaptureRecord record = new CaptureRecord();
				record.Type = enemyTypeData.type;
				record.Count = _counts[i];
				record.Money = _money[i];
				list.Add( record );
			}
		}
		return list;
	}
}
