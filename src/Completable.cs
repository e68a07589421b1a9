/*
 * An empty type holding an empty, serializable nested completion state.
 */
using System;

public class Completable
{
	[Serializable]
	public class CompletionState
	{
	}
}
