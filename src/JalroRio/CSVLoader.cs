/*
 * Parses table CSV text in one character-by-character pass into a header row and data rows, then
 * serves typed reads by column and row index. The constructor runs Parse once: its first line
 * becomes colsList and the rest become rows. Both ReadValue overloads go through GetCell, which
 * returns null for any position outside the data, then through Convert, which turns null, blank or
 * unreadable text into the caller's default.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace JalroRio
{
	/// <summary>
	/// 테이블 CSV 를 읽는다.
	/// 첫 줄은 열 이름(colsList), 그 아래가 자료 행(Rows). 칸은 ',' 로 나누고,
	/// ',' 나 '"' 나 줄바꿈이 든 칸은 "..." 로 감싸며 안의 '"' 는 "" 로 쓴다. 빈 줄은 건너뛴다.
	/// 배열 칸은 값들을 '|' 로 나눈다 (예: 101|5|102|3).
	/// 칸이 없거나 비었거나 읽을 수 없으면 기본값을 준다.
	/// </summary>
	public class CSVLoader
	{
		#region variable

		private const char kSeparator = ',';
		private const char kArraySeparator = '|';

		public List<string> colsList = new List<string>();

		/// <summary>
		/// Rows keep whatever cell count their line had; nothing pads them, so GetCell checks each
		/// row's own length.
		/// </summary>
		private List<string[]> m_rowList = new List<string[]>();

		#endregion

		#region property

		public int Rows
		{
			get { return m_rowList.Count; }
		}

		public int Cols
		{
			get { return colsList.Count; }
		}

		#endregion

		public CSVLoader(string text)
		{
			List<string[]> lines = Parse(text);
			// Empty or blank-only text leaves Rows and Cols at 0.
			if (lines.Count <= 0)
			{
				return;
			}

			colsList.AddRange(lines[0]);
			for (int i = 1; i < lines.Count; ++i)
			{
				m_rowList.Add(lines[i]);
			}
		}

		#region read

		public void ReadValue<T>(int col, int row, T defaultValue, out T value)
		{
			value = Convert(GetCell(col, row), defaultValue);
		}

		/// <summary>
		/// 한 칸에 '|' 로 나뉜 값들을 주어진 배열 길이만큼 채운다. 모자라는 자리는 기본값.
		/// </summary>
		public void ReadValue<T>(int col, int row, T defaultValue, ref T[] values)
		{
			if (values == null)
			{
				return;
			}

			string cell = GetCell(col, row);
			// For "101|5|102" read into an int[4]: 101, 5, 102, default; items beyond the array's
			// length are ignored.
			string[] items = string.IsNullOrEmpty(cell) ? new string[0] : cell.Split(kArraySeparator);

			for (int i = 0; i < values.Length; ++i)
			{
				values[i] = i < items.Length ? Convert(items[i], defaultValue) : defaultValue;
			}
		}

		#endregion

		#region function

		private string GetCell(int col, int row)
		{
			if (row < 0 || row >= m_rowList.Count)
			{
				return null;
			}

			string[] cells = m_rowList[row];
			if (col < 0 || col >= cells.Length)
			{
				return null;
			}

			return cells[col];
		}

		private static T Convert<T>(string cell, T defaultValue)
		{
			if (typeof(T) == typeof(string))
			{
				// Strings come back untrimmed, and an empty cell gives "" rather than the default.
				return cell == null ? defaultValue : (T)(object)cell;
			}

			if (cell == null)
			{
				return defaultValue;
			}

			// Whitespace-only cells count as empty.
			cell = cell.Trim();
			if (cell.Length == 0)
			{
				return defaultValue;
			}

			if (typeof(T) == typeof(bool))
			{
				// Case-insensitive, so "y" and "True" read as true; anything else, such as "2",
				// gives the default.
				switch (cell.ToUpperInvariant())
				{
					case "Y":
					case "TRUE":
					case "1":
						return (T)(object)true;
					case "N":
					case "FALSE":
					case "0":
						return (T)(object)false;
				}
				return defaultValue;
			}

			try
			{
				// InvariantCulture makes "1.5" parse the same on every device locale; "300" read
				// as a byte overflows and gives the default.
				return (T)System.Convert.ChangeType(cell, typeof(T), CultureInfo.InvariantCulture);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
			catch (OverflowException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// 텍스트를 줄과 칸으로 나눈다.
		/// </summary>
		private static List<string[]> Parse(string text)
		{
			List<string[]> lines = new List<string[]>();
			List<string> cells = new List<string>();
			StringBuilder cell = new StringBuilder();
			bool quoted = false;
			bool lineHasText = false;

			for (int i = 0; i < text.Length; ++i)
			{
				char c = text[i];

				// Inside quotes, commas, newlines and '\r' are kept as text, "" becomes one quote,
				// and a lone quote ends quoting.
				if (quoted)
				{
					if (c != '"')
					{
						cell.Append(c);
					}
					else if (i + 1 < text.Length && text[i + 1] == '"')
					{
						cell.Append('"');
						++i;
					}
					else
					{
						quoted = false;
					}
					continue;
				}

				switch (c)
				{
					// Marks the line as having text, so a line holding only "" becomes one empty
					// cell and is not skipped.
					case '"':
						quoted = true;
						lineHasText = true;
						break;
					case kSeparator:
						cells.Add(cell.ToString());
						cell.Length = 0;
						lineHasText = true;
						break;
					// Dropping '\r' outside quotes makes CRLF line ends behave like LF.
					case '\r':
						break;
					case '\n':
						// A line with no text is skipped: "a,b\n\nc" yields two lines.
						if (lineHasText || cell.Length > 0)
						{
							cells.Add(cell.ToString());
							lines.Add(cells.ToArray());
						}
						cells.Clear();
						cell.Length = 0;
						lineHasText = false;
						break;
					default:
						cell.Append(c);
						break;
				}
			}

			// Keeps a last line that has no trailing newline.
			if (lineHasText || cell.Length > 0)
			{
				cells.Add(cell.ToString());
				lines.Add(cells.ToArray());
			}

			return lines;
		}

		#endregion
	}
}
