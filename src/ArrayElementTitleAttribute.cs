using UnityEngine;

/// <summary>
/// Names each element of an inspector array after the given field of that element.
/// </summary>
public class ArrayElementTitleAttribute : PropertyAttribute
{
	public string Varname;

	public ArrayElementTitleAttribute(string elementTitleVar)
	{
		Varname = elementTitleVar;
	}
}
