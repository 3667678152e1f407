using UnityEngine;

/* To enable multi usage of enumeration Direction */
public class EnumFlagAttribute : PropertyAttribute 
{
	/// <summary>
	/// Stays null when the parameterless constructor is used.
	/// </summary>
	public string enumName;

	public EnumFlagAttribute() 
	{

	}

	public EnumFlagAttribute(string name) 
	{
		enumName = name;
	}
}
