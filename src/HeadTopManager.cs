/*
 * Provides an UpdateEx hook whose body is empty, so calling it does nothing.
 */
using UnityEngine;

public class HeadTopManager  {

	public void UpdateEx()
	{
	}
}
