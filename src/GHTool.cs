using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>
/// Static helpers: reading data rows and server dictionaries, text, the tweens that move, scale,
/// rotate and fade objects (through EZAnimation), sprites, and Photon event content.
/// </summary>
public static class GHTool
{
	// Time a HUD element takes to slide in or out.
	private const float MOVE_IN_OUT_TIME = 0.4f;
	// Each step of SizeTextToMaxWidth shrinks the text to this part of its size.
	private const float TEXT_SHRINK_STEP = 0.95f;
	private const float TEXT_MIN_SIZE = 0.01f;

	// The shown position of each object that slides in and out, taken the first time it is asked for.
	private static Dictionary<GameObject, Vector3> bakedPositions = new Dictionary<GameObject, Vector3>();

	#region Parsing

	/// <summary>
	/// Splits a row of a data file into its columns at the commas. A column in double quotes may
	/// hold commas; its quotes are dropped and a doubled quote inside it stands for one quote.
	/// Example: Bomb,"Big, round bomb",3 gives Bomb / Big, round bomb / 3.
	/// </summary>
	public static string[] ParseRow(string iRow)
	{
		List<string> columns = new List<string>();
		StringBuilder column = new StringBuilder();
		bool inQuotes = false;
		for (int i = 0; i < iRow.Length; i++)
		{
			char c = iRow[i];
			if (c == '"')
			{
				if (inQuotes && i + 1 < iRow.Length && iRow[i + 1] == '"')
				{
					column.Append('"');
					i++;
				}
				else
				{
					inQuotes = !inQuotes;
				}
			}
			else if (c == ',' && !inQuotes)
			{
				columns.Add(column.ToString());
				column.Length = 0;
			}
			else
			{
				column.Append(c);
			}
		}
		columns.Add(column.ToString());
		return columns.ToArray();
	}

	/// <summary>
	/// The value of the enum iEnumType named iName (case sensitive), boxed as an int; null when
	/// the enum has no such name.
	/// </summary>
	public static object GetEnum(Type iEnumType, string iName)
	{
		if (iName == null || !Enum.IsDefined(iEnumType, iName))
		{
			return null;
		}
		return Convert.ToInt32(Enum.Parse(iEnumType, iName));
	}

	/// <summary>
	/// The first key whose value equals iValue; the key type's default (None for the game's ids)
	/// when none does.
	/// </summary>
	public static TKey FindKeyByValue<TKey, TValue>(Dictionary<TKey, TValue> iDictionary, TValue iValue)
	{
		foreach (KeyValuePair<TKey, TValue> pair in iDictionary)
		{
			if (EqualityComparer<TValue>.Default.Equals(pair.Value, iValue))
			{
				return pair.Key;
			}
		}
		return default(TKey);
	}

	// Dictionaries from MiniJSON2 hold long, double, bool, string, lists, dictionaries or null.

	/// <summary>
	/// The value under iKey as a string; null when the key is missing or holds null.
	/// </summary>
	public static string GetStringFromDict(string iKey, Dictionary<string, object> iDict)
	{
		object value;
		if (!iDict.TryGetValue(iKey, out value) || value == null)
		{
			return null;
		}
		return Convert.ToString(value, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The number under iKey as an int (a fraction is cut off); iDefault when the key is missing or
	/// does not hold a number or a numeric string.
	/// </summary>
	public static int GetIntFromDict(string iKey, Dictionary<string, object> iDict, int iDefault)
	{
		double number;
		if (!TryGetNumber(iKey, iDict, out number))
		{
			return iDefault;
		}
		return (int)number;
	}

	public static float GetFloatFromDict(string iKey, Dictionary<string, object> iDict, float iDefault = 0f)
	{
		double number;
		if (!TryGetNumber(iKey, iDict, out number))
		{
			return iDefault;
		}
		return (float)number;
	}

	/// <summary>
	/// The value under iKey as a bool: a bool, "true"/"false", or a number (non-zero is true);
	/// iDefault otherwise.
	/// </summary>
	public static bool GetBoolFromDict(string iKey, Dictionary<string, object> iDict, bool iDefault)
	{
		object value;
		if (!iDict.TryGetValue(iKey, out value) || value == null)
		{
			return iDefault;
		}
		if (value is bool)
		{
			return (bool)value;
		}
		bool result;
		if (value is string && bool.TryParse((string)value, out result))
		{
			return result;
		}
		double number;
		if (TryGetNumber(iKey, iDict, out number))
		{
			return number != 0;
		}
		return iDefault;
	}

	private static bool TryGetNumber(string iKey, Dictionary<string, object> iDict, out double oNumber)
	{
		oNumber = 0;
		object value;
		if (!iDict.TryGetValue(iKey, out value) || value == null)
		{
			return false;
		}
		if (value is string)
		{
			return double.TryParse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture, out oNumber);
		}
		if (value is long || value is int || value is double || value is float)
		{
			oNumber = Convert.ToDouble(value, CultureInfo.InvariantCulture);
			return true;
		}
		return false;
	}

	#endregion

	#region Text

	/// <summary>
	/// Puts iOld's every occurrence in iSource to iNew, e.g. the "[XXX]" marks of the localized
	/// strings. Also called as an extension: text.ReplaceStringInString("[XXX]", name).
	/// </summary>
	public static string ReplaceStringInString(this string iSource, string iOld, string iNew)
	{
		return iSource.Replace(iOld, iNew);
	}

	/// <summary>
	/// A time span as the timers show it, in its two largest units: "2d 5h", "3h 10m", "4m 30s",
	/// "45s".
	/// </summary>
	public static string ShowTimeSpan(TimeSpan iTimeSpan)
	{
		if (iTimeSpan.TotalDays >= 1)
		{
			return iTimeSpan.Days + "d " + iTimeSpan.Hours + "h";
		}
		if (iTimeSpan.TotalHours >= 1)
		{
			return iTimeSpan.Hours + "h " + iTimeSpan.Minutes + "m";
		}
		if (iTimeSpan.TotalMinutes >= 1)
		{
			return iTimeSpan.Minutes + "m " + iTimeSpan.Seconds + "s";
		}
		return Math.Max(0, iTimeSpan.Seconds) + "s";
	}

	/// <summary>
	/// Sets the text, then shrinks its character size step by step until it is no wider than
	/// iMaxWidth (world units). It never grows the text back.
	/// </summary>
	public static void SizeTextToMaxWidth(SpriteText iSpriteText, string iText, float iMaxWidth)
	{
		iSpriteText.Text = iText;
		while (iSpriteText.TotalWidth > iMaxWidth && iSpriteText.characterSize > TEXT_MIN_SIZE)
		{
			iSpriteText.SetCharacterSize(iSpriteText.characterSize * TEXT_SHRINK_STEP);
		}
	}

	#endregion

	#region Animation

	public static void MoveTo(GameObject iObject, Vector3 iPosition, float iTime)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Translation, Vector3.zero, iPosition, true, false, iTime, 0f, EZAnimation.EASING_TYPE.Linear, null, null);
	}

	public static void MoveTo(GameObject iObject, Vector3 iPosition, EZAnimation.EASING_TYPE iEasing, float iTime, float iDelay)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Translation, Vector3.zero, iPosition, true, false, iTime, iDelay, iEasing, null, null);
	}

	public static void MoveBy(this GameObject iObject, Vector3 iOffset, float iTime)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Translation, Vector3.zero, iOffset, true, true, iTime, 0f, EZAnimation.EASING_TYPE.Linear, null, null);
	}

	/// <summary>
	/// Slides a HUD element to its shown position (see GetBakedPosition).
	/// </summary>
	public static void MoveIn(GameObject iObject)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Translation, Vector3.zero, GetBakedPosition(iObject, true), true, false,
			MOVE_IN_OUT_TIME, 0f, EZAnimation.EASING_TYPE.QuadraticOut, null, null);
	}

	/// <summary>
	/// Sends a HUD element off the screen: sliding when iAnimate, else at once.
	/// </summary>
	public static void MoveOut(GameObject iObject, bool iAnimate)
	{
		Vector3 hiddenPosition = GetBakedPosition(iObject, false);
		if (!iAnimate)
		{
			EZAnimation.Stop(iObject, EZAnimation.ANIM_TYPE.Translation);
			iObject.transform.position = hiddenPosition;
			return;
		}
		Animate(iObject, EZAnimation.ANIM_TYPE.Translation, Vector3.zero, hiddenPosition, true, false,
			MOVE_IN_OUT_TIME, 0f, EZAnimation.EASING_TYPE.QuadraticIn, null, null);
	}

	public static void ScaleTo(GameObject iObject, Vector3 iScale, float iTime)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Scale, Vector3.zero, iScale, true, false, iTime, 0f, EZAnimation.EASING_TYPE.Linear, null, null);
	}

	public static void Scale(GameObject iObject, Vector3 iFromScale, Vector3 iToScale, float iTime)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Scale, iFromScale, iToScale, false, false, iTime, 0f, EZAnimation.EASING_TYPE.Linear, null, null);
	}

	/// <summary>
	/// Turns the object by iAngles (Euler degrees) from where it stands.
	/// </summary>
	public static void RotateBy(GameObject iObject, Vector3 iAngles, float iTime, float iDelay = 0f,
		EZAnimation.EASING_TYPE iEasing = EZAnimation.EASING_TYPE.Linear,
		EZAnimation.CompletionDelegate iOnStart = null, EZAnimation.CompletionDelegate iOnDone = null)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Rotation, Vector3.zero, iAngles, true, true, iTime, iDelay, iEasing, iOnStart, iOnDone);
	}

	public static void Rotate(GameObject iObject, Vector3 iFromAngles, Vector3 iToAngles, float iTime, float iDelay = 0f)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Rotation, iFromAngles, iToAngles, false, false, iTime, iDelay, EZAnimation.EASING_TYPE.Linear, null, null);
	}

	/// <summary>
	/// Fades the alpha of the sprites and texts on the object and its children to iAlpha.
	/// </summary>
	public static void FadeTo(GameObject iObject, float iAlpha, float iTime)
	{
		Animate(iObject, EZAnimation.ANIM_TYPE.Fade, Vector3.zero, new Vector3(iAlpha, 0f, 0f), true, false, iTime, 0f, EZAnimation.EASING_TYPE.Linear, null, null);
	}

	/// <summary>
	/// Ends every tween running on the object where it stands.
	/// </summary>
	public static void StopAnimation(GameObject iObject)
	{
		EZAnimation.Stop(iObject);
	}

	// A tween that starts now takes over from one of its kind already running on the object. A
	// delayed one is queued beside it instead, so that "there, then back after it" works.
	private static void Animate(GameObject iObject, EZAnimation.ANIM_TYPE iType, Vector3 iFrom, Vector3 iTo, bool iFromCurrent, bool iRelative,
		float iTime, float iDelay, EZAnimation.EASING_TYPE iEasing, EZAnimation.CompletionDelegate iOnStart, EZAnimation.CompletionDelegate iOnDone)
	{
		if (iDelay <= 0f)
		{
			EZAnimation.Do(iObject, iType, iFrom, iTo, iFromCurrent, iRelative, iTime, 0f, iEasing, iOnStart, iOnDone);
			return;
		}
		EZAnimation anim = iObject.AddComponent<EZAnimation>();
		anim.type = iType;
		anim.from = iFrom;
		anim.to = iTo;
		anim.fromCurrent = iFromCurrent;
		anim.relative = iRelative;
		anim.duration = iTime;
		anim.delay = iDelay;
		anim.easing = iEasing;
		anim.onStart = iOnStart;
		anim.onDone = iOnDone;
	}

	/// <summary>
	/// Where a HUD element that slides in and out stands when shown (iShown) or hidden. The shown
	/// position is where the object stands the first time it is asked for (where the scene put
	/// it); the hidden one is a whole screen further out past the nearest edge of the camera that
	/// draws it.
	/// </summary>
	public static Vector3 GetBakedPosition(GameObject iObject, bool iShown)
	{
		Vector3 shownPosition;
		if (!bakedPositions.TryGetValue(iObject, out shownPosition))
		{
			ForgetDestroyedObjects();
			shownPosition = iObject.transform.position;
			bakedPositions[iObject] = shownPosition;
		}
		if (iShown)
		{
			return shownPosition;
		}

		Camera viewCamera = null;
		foreach (Camera camera in Camera.allCameras)
		{
			if ((camera.cullingMask & (1 << iObject.layer)) != 0)
			{
				viewCamera = camera;
				break;
			}
		}
		float height = 10f;
		float width = 15f;
		Vector3 fromCenter = shownPosition;
		if (viewCamera != null)
		{
			height = viewCamera.orthographicSize * 2f;
			width = height * viewCamera.aspect;
			fromCenter = shownPosition - viewCamera.transform.position;
		}
		if (Mathf.Abs(fromCenter.x) / width > Mathf.Abs(fromCenter.y) / height)
		{
			return shownPosition + new Vector3(fromCenter.x < 0f ? -width : width, 0f, 0f);
		}
		return shownPosition + new Vector3(0f, fromCenter.y < 0f ? -height : height, 0f);
	}

	private static void ForgetDestroyedObjects()
	{
		List<GameObject> destroyed = new List<GameObject>();
		foreach (GameObject key in bakedPositions.Keys)
		{
			if (key == null)
			{
				destroyed.Add(key);
			}
		}
		foreach (GameObject key in destroyed)
		{
			bakedPositions.Remove(key);
		}
	}

	#endregion

	#region Sprites

	/// <summary>
	/// Shows the sprite named iSpriteName on the object's tk2d sprite.
	/// </summary>
	public static void ChangeSprite(GameObject iObject, string iSpriteName)
	{
		ChangeSprite(iObject.GetComponent<tk2dBaseSprite>(), iSpriteName);
	}

	public static void ChangeSprite(tk2dBaseSprite iSprite, string iSpriteName)
	{
		iSprite.SetSprite(iSpriteName);
	}

	/// <summary>
	/// Tints the sprite grey (keeping its alpha) to show it cannot be used.
	/// </summary>
	public static void SetGreyOutColor(tk2dBaseSprite iSprite)
	{
		Color color = Color.gray;
		color.a = iSprite.color.a;
		iSprite.color = color;
	}

	/// <summary>
	/// Takes the tint off the sprite (keeping its alpha).
	/// </summary>
	public static void SetWhiteColor(tk2dBaseSprite iSprite)
	{
		Color color = Color.white;
		color.a = iSprite.color.a;
		iSprite.color = color;
	}

	#endregion

	#region Photon

	/// <summary>
	/// Content of a race event for PhotonNetwork.RaiseEvent: the view id of the character it is
	/// about under "viewID" and, when given, the event's value (a time, a distance, a star count,
	/// a name...) under "value".
	/// </summary>
	public static ExitGames.Client.Photon.Hashtable BuildPhotonEventContent(PhotonView iView, object iValue = null)
	{
		ExitGames.Client.Photon.Hashtable content = new ExitGames.Client.Photon.Hashtable();
		content["viewID"] = iView.viewID;
		if (iValue != null)
		{
			content["value"] = iValue;
		}
		return content;
	}

	#endregion
}
