/*
 * Frame time multiplied by a shared scale for game-speed control.
 */
using UnityEngine;

public class GameTime
{
	public static float scale = 1;
	
	public static float deltaTime {
		get {
			return Time.deltaTime * scale;
		}
	}
}
