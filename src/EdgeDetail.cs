using UnityEngine;


public class EdgeDetail
{
	public enum TypeMode
	{
		/// <summary>
		/// Invalid is the default, so a detail that was never filled in reads as Invalid.
		/// </summary>
		Invalid = 0, // Not yet populated or any other error
		Blank,
		Door,
		Elevator,
		Size1,
		Size2,
	}
	
	public TypeMode Mode;
	public int Index;
	public int ScuffIndex;
}
