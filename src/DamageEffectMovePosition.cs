/*
 * Once Destroyed is called, eases the object toward its position offset by targetPosition and then
 * stops. Update runs a three-state machine that does nothing while the game is not playing.
 */
using UnityEngine;

public class DamageEffectMovePosition : DamageEffect
{
	[SerializeField]
	private Vector3 targetPosition;

	[SerializeField]
	private float moveTime;

	private Vector3 m_finalPosition;
	private bool m_Destroyed;

	private enum MoveState{Init, Move, End};
	private MoveState m_moveState;

	#region Unity Functions
	void Update()
	{
		if(!GameGlobals.Instance.IsPlaying())
		{
			return;
		}

		switch(m_moveState)
		{
			case MoveState.Init:
				if(m_Destroyed)
				{
					// The destination is fixed once, from where the object stands when the move
					// begins.
					m_finalPosition = transform.position + targetPosition;
					m_moveState = MoveState.Move;
				}
				break;

			case MoveState.Move:
				// Each frame covers moveTime * deltaTime of the remaining gap, so the move slows
				// near the end. For example, moveTime 5 at 60 fps closes about 8% per frame.
				float y = Mathf.Lerp(transform.position.y, m_finalPosition.y, moveTime * Time.deltaTime);
				float x = Mathf.Lerp(transform.position.x, m_finalPosition.x, moveTime * Time.deltaTime);
				float z = Mathf.Lerp(transform.position.z, m_finalPosition.z, moveTime * Time.deltaTime);

				transform.position = new Vector3(x,y,z);

				// Unity's Vector3 equality is approximate, so this ends the move once the lerp
				// gets very close.
				if(transform.position == m_finalPosition)
				{
					m_moveState = MoveState.End;
				}
				break;

			case MoveState.End:
				break;
		}
	}
	#endregion

	#region Public Functions
	public override void Destroyed()
	{
		m_Destroyed = true;
	}
	#endregion
}
