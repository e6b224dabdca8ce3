/*
 * Counts down the remaining shield time in a label, restarting from Game.instance.shieldExpiry on
 * enable or when another script sets the static refresh flag.
 */
using UnityEngine;
using System;

public class Widget_Shield : MonoBehaviour
{
	
	public UILabel shieldLabel;
	
	private float diffInSeconds;
	
	public static bool refresh = false;
	public static bool startCountdown = false;
	
	System.DateTime shieldExpiry;
	
	void OnEnable ()
	{
		DateTime.TryParse (Game.instance.shieldExpiry, out shieldExpiry);
		
		diffInSeconds = (float) ((shieldExpiry - System.DateTime.Now).TotalSeconds);
		
		if (diffInSeconds > 0)
		{
			startCountdown = true;
		}
		
		
		shieldLabel.text = Language.Get("timeNone", "UIStrings");
		
	}
	
	void OnDisable ()
	{
		startCountdown = false;
	}
	
	
	// Update is called once per frame
	void Update ()
	{
		if (refresh)
		{
			OnEnable ();
			refresh = false;
		}

		if (startCountdown && !Widget_Shield.refresh)
		{
			// Counts down by frame time rather than the clock, stops at zero and formats the
			// clamped value.
			diffInSeconds -= Time.deltaTime;
			if (diffInSeconds < 0)
			{
				diffInSeconds = 0;
				startCountdown = false;
			}
			shieldLabel.text = GameConfig.FormatTime (diffInSeconds, false, "timeNone");
		}

	}
}
