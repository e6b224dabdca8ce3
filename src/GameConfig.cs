/*
 * Game-wide constants and small helpers: layer numbers, resource colours and icon names, starting
 * amounts, gem exchange rates, a persisted map index, and two formatters that turn a number of
 * seconds into localized text through Language.Get with the "UIStrings" table.
 */
using UnityEngine;

public class GameConfig
{	
	public const string privacyPolicyUrl = "http://studio.example/app/Privacy.html";
	public const string useAgreementUrl = "http://studio.example/app/Agree.html";
	public const string contactUrl = "http://studio.example/app/contact.php";
											
	/// <summary>
	/// Resolved by name on every access; NameToLayer gives -1 if the layer is not defined in the
	/// project.
	/// </summary>
	public static int PlayerUnitLayer { get { return LayerMask.NameToLayer("PlayerUnit"); } }
	public static int EnemyUnitLayer { get { return LayerMask.NameToLayer("EnemyUnit"); } }
	
	/// <summary>
	/// Static and writable, so a change at runtime is seen by every reader.
	/// </summary>
	public static Color GoldColor = Color.yellow;
	public static Color ElixirColor = new Color(1f, 0f, 1f);
	public static Color DarkElixirColor = new Color(0f, 0f, 1f);
	public static Color akaMojiTint = Color.red;
	
	// 1 gem is 4:06 minutes
	private const float SECONDS_IN_A_DAY = 86400;
	private const float SECONDS_IN_A_HOUR = 3600;
	private const float SECONDS_IN_A_MINUTE = 60;
	
	public const string VERSION = "1.1";
	
	public const string GoldIconName = "mark_kinka_32";
	public const string ElixirIconName = "mark_kinokosui_32";
	public const string DarkElixirIconName = "mark_nectar_32";
	public const string GemIconName = "mark_jem_32";
	
	public const string GoldOutlineIconName = "mark_kinka_32_s";
	public const string ElixirOutlineIconName = "mark_kinokosui_32_s";
	public const string DarkElixirOutlineIconName = "mark_nectar_32_s";
	public const string GemOutlineIconName = "mark_jem_32_s";
	
	public const float StartGold = 100;
	public const float StartElixir = 100;
	public const float StartDarkElixir = 0;
	public const float StartGems = 500;
	
	/// <summary>
	/// Each rate gives how much of a resource one gem is worth.
	/// </summary>
	public const float TimePerGem = 246;
	public const float GoldPerGem = 1280;
	public const float ElixirPerGem = 1000;
	public const float NectarPerGem = 25;
	
	public static int PremiumGachaCost = 500;
	
	public static int MaxHeroes = 100;
	public static int MaxSynth = 4;
	
	public static int MaxPresentCount = 1000;

	public static float GetGemsToBuyNectar(float nectar)
	{
		// Rounds up so partial gems are charged in full: 30 nectar / 25 = 1.2, giving 2 gems.
		return Mathf.Ceil(nectar / NectarPerGem);
	}
	
	public static int singleplayerMap {
		// Stored in PlayerPrefs, so the value persists between runs; 0 when never set.
		get { return PlayerPrefs.GetInt("singleplayerMap", 0); }
		set { PlayerPrefs.SetInt("singleplayerMap", value); }
	}
	
	/// <summary>
	/// Zero or negative input gives an empty string; otherwise the text shows only the largest
	/// non-zero unit.
	/// </summary>
	public static string FormatDate(float seconds)
	{
		string result = string.Empty;
		
		if(seconds < 0) seconds = 0;
		
		if(seconds > 0)
		{
			float daysLeft = Mathf.FloorToInt(seconds / SECONDS_IN_A_DAY);
			seconds -= daysLeft * SECONDS_IN_A_DAY;
			
			float hoursLeft = Mathf.FloorToInt(seconds / SECONDS_IN_A_HOUR);
			seconds -= hoursLeft * SECONDS_IN_A_HOUR;
			
			float minutesLeft = Mathf.FloorToInt(seconds / SECONDS_IN_A_MINUTE);
			seconds -= minutesLeft * SECONDS_IN_A_MINUTE;
			
      // Each later unit is added only while result is still empty. For example, 90061 s (1 day 1 h
      // 1 min 1 s) yields only the days text.
      if(daysLeft > 0)
        result += string.Format(Language.Get("timeDays", "UIStrings"), (int)daysLeft);
      if(hoursLeft > 0 && string.IsNullOrEmpty(result))
        result += string.Format(Language.Get("timeHours", "UIStrings"), (int)hoursLeft);
      if(minutesLeft > 0 && string.IsNullOrEmpty(result))
        result += string.Format(Language.Get("timeMinutes", "UIStrings"), (int)minutesLeft);
      if(string.IsNullOrEmpty(result))
        result += string.Format(Language.Get("timeSeconds", "UIStrings"), (int)seconds);

			// This fixed suffix follows every non-empty result.
			result += "前";
		}
		return result;
	}
	
	/// <summary>
	/// Unlike FormatDate, every non-zero unit is shown. Input at or below zero gives the localized
	/// zeroString, unless zeroString is empty; then the breakdown below runs on 0 and returns an
	/// empty string.
	/// </summary>
	public static string FormatTime(float seconds, bool alwaysShowSeconds = true, string zeroString = "timeNone")
	{
		string result = string.Empty;
		
		if(seconds < 0) seconds = 0;
		
		if(seconds > 0 || string.IsNullOrEmpty(zeroString))
		{
			float daysLeft = Mathf.FloorToInt(seconds / SECONDS_IN_A_DAY);
			seconds -= daysLeft * SECONDS_IN_A_DAY;
			
			float hoursLeft = Mathf.FloorToInt(seconds / SECONDS_IN_A_HOUR);
			seconds -= hoursLeft * SECONDS_IN_A_HOUR;
			
			float minutesLeft = Mathf.FloorToInt(seconds / SECONDS_IN_A_MINUTE);
			seconds -= minutesLeft * SECONDS_IN_A_MINUTE;

			if(daysLeft > 0)
        result += string.Format(Language.Get("timeDays", "UIStrings"), (int)daysLeft);
			if(hoursLeft > 0)
        result += string.Format(Language.Get("timeHours", "UIStrings"), (int)hoursLeft);
			if(minutesLeft > 0)
        result += string.Format(Language.Get("timeMinutes", "UIStrings"), (int)minutesLeft);
			
      // Seconds are dropped once hours or days appear, unless alwaysShowSeconds is true. For
      // example, 3725 s gives hours 1, minutes 2, seconds 5; with the flag false only hours and
      // minutes are shown.
      if(alwaysShowSeconds || (hoursLeft <= 0 && daysLeft <= 0))
      {
        if(seconds > 0)
          result += string.Format(Language.Get("timeSeconds", "UIStrings"), (int)seconds);
      }
		}
		else
		{
			result = Language.Get(zeroString, "UIStrings");
		}
		
		return result;
	}
}
