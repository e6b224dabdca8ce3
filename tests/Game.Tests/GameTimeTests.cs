/*
 * Checks that GameTime.deltaTime is the frame delta times GameTime.scale, and zero at scale zero.
 */
using UnityEngine;
using Xunit;

public class GameTimeTests : World
{
	[Fact]
	public void GameTimeIsFrameTimeScaledAndStopsAtZero()
	{
		GameTime.scale = 2;
		Assert.Equal(Time.deltaTime * 2, GameTime.deltaTime);
		GameTime.scale = 0;
		Assert.Equal(0, GameTime.deltaTime);
	}
}
