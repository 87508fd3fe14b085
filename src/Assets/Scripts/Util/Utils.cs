/*
 * Static helpers for number formatting, random picks, timers, logging, reflection-based field
 * copying and date-difference labels.
 */
using Jalriren.Core;
using Jalriren.LocalDebug;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Jalriren.VO;
using System.Threading;

namespace Jalriren.Util
{
	public static class Utils
	{
		//ログクラス
		private static Jalriren.LocalDebug.Logger logger;

		/// <summary>
		/// 〇詰めにする。
		/// 例：ZeroPadding(1,3), ZeroPadding(12,3) --> "001","012"
		/// </summary>
		public static string ZeroPadding(this int number, uint size)
		{
			// Example: ZeroPadding(7, 3) turns "7" into "07" and then "007". Numbers already at or
			// above size characters are returned unchanged.
			var str = number.ToString("D");
			while (str.Length < size) str = "0" + str;
			return str;
		}

		public static int RandomInt(int nInt1, int nInt2) //引数で与えた2つの値の範囲内の値をランダムに返す関数
		{
			// The arguments may come in either order, because they are sorted into max and min
			// first.
			int max = nInt1 <= nInt2 ? nInt2 : nInt1;
			int min = nInt1 >= nInt2 ? nInt2 : nInt1;
			// Example: for 2 and 5, value × 4 is floored to 0–3 and then shifted up to 2–5.
			int result = (int)(Math.Floor(UnityEngine.Random.value * (max - min + 1)) + min);
			return result;
		}
		/// <summary>
		/// ディクショナリに入っているキーを確率にしたがって選ぶ
		/// </summary>
		/// <param name="dict"></param>
		/// <returns></returns>
		public static int RandomPick(Dictionary<string, int> dict)
		{
			// Values are weights. The int Range has an exclusive upper bound, so rand lies in [0,
			// sum).
			var sum = dict.Values.Sum();

			var rand = UnityEngine.Random.Range(0, sum);
			foreach (var kvp in dict)
            {
				// Subtracts weights in enumeration order until rand drops below zero. Example:
				// {"3":1, "7":3} with rand 2 gives 1, then -2, so 7 is returned. An empty
				// dictionary or all-zero weights leave rand at 0 and fall through to -1.
				rand -= kvp.Value;
				if (rand < 0)
                {
					// Keys must be integer strings, or Parse throws.
					return int.Parse(kvp.Key);
				}
			}
			return -1;
		}

		/// <summary>
		/// 要素をランダムに返す
		/// </summary>
		/// <param name="source"></param>
		/// <typeparam name="T"></typeparam>
		/// <returns></returns>
		public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source)
		{
			// A lazy Fisher–Yates shuffle over a copy of the source. The work happens during
			// enumeration, so each enumeration yields a new order.
			var buffer = source.ToList();
			for (int i = 0; i < buffer.Count; i++)
			{
				// Picks from the not-yet-yielded tail [i, Count), then moves buffer[i] into slot j
				// so that element stays available for later picks.
				var j = UnityEngine.Random.Range(i, buffer.Count);
				yield return buffer[j];
				buffer[j] = buffer[i];
			}
		}

		/// <summary>
		/// 秒後にコールバックを返すワンタイムタイマー
		/// </summary>
		/// <param name="seconds"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static GameTimer OneShotTimer(float seconds, Action callback)
		{
			return new GameTimer(seconds, callback, false);
		}

		/// <summary>
		/// 秒きざみで定周期にコールバックを返すタイマー
		/// </summary>
		/// <param name="seconds"></param>
		/// <param name="callback"></param>
		/// <returns></returns>
		public static GameTimer PeriodicTimer(float seconds, Action callback)
		{
			return new GameTimer(seconds, callback, true);
		}

		public static int GetTimer()
		{
			// Milliseconds since the game started, truncated to int.
			return (int)(Time.time * 1000);
		}

		public enum LogLevel
		{
			INFO,
			WARN,
			ERROR,
		}
		/// <summary>
		/// The level selects which Unity logger call is used; WARN and ERROR pass a tag string
		/// along with the message.
		/// </summary>
		public static void Log(this object msg, LogLevel level = LogLevel.INFO, bool doNotShowOnPanel = false)
		{
            switch (level)
			{
			case LogLevel.INFO:
                Debug.logger.Log(msg);
                break;
			case LogLevel.WARN:
                Debug.logger.LogWarning("Warning", msg);
                break;
			case LogLevel.ERROR:
                Debug.logger.LogWarning("Error", msg);
                break;
			}
		}
		public static void LogWarning(object msg, bool doNotShowOnPanel = false)
		{
			Log(msg, LogLevel.WARN, doNotShowOnPanel);
		}
		public static void LogError(object msg, bool doNotShowOnPanel = false)
		{
			Log(msg, LogLevel.ERROR, doNotShowOnPanel);
		}

		/// <summary>
		/// For each name, reads the public instance field from src, or the property of that name
		/// when no such field exists. It writes the value into dest's public field of the same
		/// name.
		/// </summary>
		public static void CopyField(object dest, object src, IEnumerable<string> attrs)
		{
			var destType = dest.GetType();
			var srcType = src.GetType();
			foreach (var attr in attrs)
            {
				var destField = destType.GetField(attr, BindingFlags.Public | BindingFlags.Instance);

				var srcField = srcType.GetField(attr, BindingFlags.Public | BindingFlags.Instance);
				var srcProperty = srcType.GetProperty(attr, BindingFlags.Public | BindingFlags.Instance);

				if (srcField != null)
                {
					destField.SetValue(dest, srcField.GetValue(src));
				}
				else
                {
					destField.SetValue(dest, srcProperty.GetValue(src, null));
				}
			}
		}

		/// <summary>
		/// 数値をカンマ区切りに変換する
		/// </summary>
		/// <param name="number">数値</param>
		/// <returns>カンマ付き文字列</returns>
		public static string ConvertIntegerToCommaString(this int number)
		{
			var digit = 0;
			var ret = string.Empty;
			// Handled separately because the digit loop below would not run for zero and would
			// return an empty string.
			if (number == 0)
			{
				ret = 0.ToString();
				return ret;
			}
			// Builds from the least significant digit, putting a comma before every third digit.
			// Example: 1234567 gives "567", then "4,567", and finally "1,234,567".
			for (var i = number; i > 0; i /= 10)
			{
				if (digit % 3 == 0 && digit != 0)
				{
					ret = (i % 10) + "," + ret;
				}
				else
				{
					ret = (i % 10) + ret;
				}
				digit++;
			}
			return ret;
		}

		/// <summary>
		/// 横書き（普通の）文字列を縦書きの文字列に変換する
		/// </summary>
		/// <param name="label">変換する文字列</param>
		/// <returns>縦書きに変換した文字</returns>
		public static string ConvertVerticalText(string label)
		{
			var currentCharNum = 1;
			var varticalLabel = string.Empty;
			// Puts each character on its own line, with no newline after the last one. Example:
			// "AB" becomes "A\nB".
			label.ForEach(c =>
			{
				var word = c.ToString();
				if (word == "ー"
					|| word == "-"
					|| word == "_"
					|| word == "＿")
				{
					// Dash and underscore characters are swapped for "|" so they read as a stroke
					// in vertical layout.
					word = "|";
				}
				if (currentCharNum != label.Length)
				{
					varticalLabel += word + '\n';
				}
				else
				{
					varticalLabel += word;
				}
				currentCharNum++;
			});

			return varticalLabel;
		}

		/// <summary>
		///秒表記で渡されたインテジャーを分表示に変換、「2分」や「1分30秒」の表記に合わせる
		/// </summary>
		/// <returns>分表示に変更した文字列</returns>
		/// <param name="sec">Sec.</param>
		/// <param name="hour_min">Hour_min.</param>
		public static string ConvertSecToTimeString(float sec,bool hour_min = true ,bool is_abbreviation = true)
		{
			var time_string = string.Empty;
			var integer_hour = 0;
			var integer_min = 0;
			var hour_word = string.Empty;
			var min_word = string.Empty;

			// hour_min defaults to true, so hours:minutes is used unless it is false and sec is
			// under 3600, in which case minutes:seconds is used. Example: 5430 with hour_min true
			// gives 1 hour and 30 minutes, "01:30".
			if(sec >= 3600f || hour_min)
			{
				integer_hour = (int)sec / 60 / 60;
				integer_min = ((int)sec - integer_hour * 60 * 60) / 60;
				hour_word = "時間";
				min_word = "分";
			}
			else
			{
				integer_hour = (int)sec / 60;
				integer_min = (int)sec - integer_hour * 60;
				hour_word = "分";
				min_word = "秒";
			}
			var hour_label = integer_hour.ToString("D2");
			var min_label = integer_min.ToString("D2");

			if(is_abbreviation)
			{
				time_string = hour_label + ":" + min_label;
			}
			else 
			{
				// Without abbreviation the unit words go after each two-digit part instead of a
				// colon.
				time_string = hour_label + hour_word + min_label + min_word;
			}


			return time_string;
		}

		/// <summary>
		/// 10進数から16進数のカラーコードに変換する
		/// </summary>
		public static Color ConvertHexToColor(uint color32)
		{
			// Shifts isolate each byte from high to low, so the input is read as 0xRRGGBBAA.
			// Example: 0xFF0000FF is opaque red.
			var a = color32 >> 24;
			var b = color32 << 8 >> 24;
			var c = color32 << 16 >> 24;
			var d = color32 << 24 >> 24;

			var color = new Color(a / 255f, b / 255f, c / 255f, d / 255f);
			return color;
		}

		/// <summary>
		/// 差分パースタイムを返す パース可能な文字列"2016/01/30 23:57:47.983.Z"
		/// </summary>
		public static string DiffPastTime(string a_pastTime)
		{
			// Expects "yyyy/MM/dd HH:mm…"; only hours and minutes are parsed and seconds are
			// dropped. Input in another shape makes the indexing or int.Parse throw.
			var strs = a_pastTime.Split(' ');

			var ymd_arr = strs[0].Split('/');
			var ymd = ymd_arr.Select(value => int.Parse(value)).ToArray();

			var time_arr = strs[1].Split(':');
			var time = time_arr.Take(2).Select(value => int.Parse(value)).ToArray();

			var parseDate = new System.DateTime(ymd[0], ymd[1], ymd[2], time[0], time[1], 0);

			// Measured against local DateTime.Now. Whole days win over hours, and anything under
			// an hour gets the fixed label.
			var ts = System.DateTime.Now.Subtract(parseDate);
			if (ts.Days > 0)
				return ts.Days + "日前";
			if (ts.Hours > 0)
				return ts.Hours + "時間前";
			return "1時間以内";
		}

		/// <summary>
		/// 差分フューチャータイムを返す パース可能な文字列"2016/01/30 23:57:47.983.Z"
		/// </summary>
		public static string DiffFutureTime(string a_futureTime)
		{
			// Null or empty input returns an empty string before any parsing.
			if (string.IsNullOrEmpty(a_futureTime))
			{
				return string.Empty;
			}

			var strs = a_futureTime.Split(' ');

			var ymd_arr = strs[0].Split('/');
			var ymd = ymd_arr.Select(value => int.Parse(value)).ToArray();

			var time_arr = strs[1].Split(':');
			var time = time_arr.Take(2).Select(value => int.Parse(value)).ToArray();

			var parseDate = new System.DateTime(ymd[0], ymd[1], ymd[2], time[0], time[1], 0);

			// Remaining time is shown as days, else hours and minutes, else minutes. A past time
			// or one less than a minute ahead returns empty.
			var ts = parseDate.Subtract(DateTime.Now);
			if (ts.Days > 0)
				return "あと" + ts.Days + "日";
			if (ts.Hours > 0)
				return "あと" + ts.Hours + "時間" + ts.Minutes + "分";
			if (ts.Minutes > 0)
				return "あと" + ts.Minutes + "分";
			return string.Empty;
		}

		/// <summary>
		/// Rount to multi numbers.
		/// </summary>
		public static int RoundToMultiNumber(this float source, int n)
		{
			// Example: 17 with n = 5 gives 3.4, which rounds to 3, and the result is 15.
			return Mathf.RoundToInt(source / n) * n;
		}

		public static float GetNextDaySec()
		{
			var time = DateTime.Now;

			var next_day_sec = 24 * 60 * 60;

			// Seconds since local midnight from the clock fields, with milliseconds ignored.
			// Example: at 23:59:30 this returns 30.
			var seconds = (float)time.Second + time.Minute * 60f + time.Hour * 60f * 60f;

			var rest_sec = next_day_sec - seconds;

			return rest_sec;
		}
	}
}
