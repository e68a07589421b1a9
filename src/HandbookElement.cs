/*
 * Base for handbook UI pieces, each of which supplies its own Setup.
 */
using UnityEngine;

public abstract class HandbookElement : MonoBehaviour
{
	public abstract void Setup();

}
