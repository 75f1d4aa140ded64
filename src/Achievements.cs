/*
 * Provides a static Login entry point whose body is empty, so calling it has no effect.
 */
using UnityEngine;

public static class Achievements
{
	public static void Login()
	{
	}
}
