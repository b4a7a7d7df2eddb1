/*
 * Detects and masks listed words in player text, using one character trie for general text and a
 * second one for names. The constructor loads both word lists from text assets. It splits each
 * list on newlines and tabs and stores every word upper-cased, and Instance creates the one shared
 * filter on first use. CheckFilterWord and Filter both upper-case the input and look for the
 * longest listed word that starts at each position. They then repeat the search after SplitData
 * has stripped every replace_words character, so words broken up by spaces, punctuation or digits
 * are still found, and Filter masks each hit before putting the stripped characters back where
 * they were.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Filter
{
    public class StringFilter
    {
		//----------------------------------------------------------------------
        public static readonly string[] replace_words = new string[]{
            " ",
            ",",
            ".",
            "/",
            "<",
            ">",
            "?",
            ";",
            ":",
            "\'",
            "[",
            "]",
            "{",
            "}",
            "`",
            "~",
            "!",
            "@",
            "#",
            "$",
            "%",
            "^",
            "&",
            "*",
            "(",
            ")",
            "-",
            "_",
            "=",
            "+",
            "|",
            "0",
            "1",
            "2",
            "3",
            "4",
            "5",
            "6",
            "7",
            "8",
            "9"
        };

        /// <summary>
        /// A name containing any character in these ranges fails CheckFilterWord at once, before
        /// any word lookup.
        /// </summary>
        private const string regex = @"[\u20A0-\u32FF]|\uD83D[\uDC00-\uDFFF]|\uD83C[\uDC00-\uDFFF]|\uFFFD";
		//----------------------------------------------------------------------

		class convertString
		{
			/// <summary>
			/// A hit in the upper-cased string: start is the index where the word begins and count
			/// is its length in characters.
			/// </summary>
			public int start;
			public int count;

			public convertString(int pStart, int pCount)
			{
				this.start = pStart;
				this.count = pCount;
			}
		}

		/// <summary>
		/// Wraps the root of one word trie.
		/// </summary>
		public class IMPL
		{
			FilterNode m_Root = new FilterNode();

			public IMPL()
			{

			}

			public FilterNode Root { get { return m_Root; } }
		}

		static StringFilter m_instance = null;

		/// <summary>
		/// Two independent tries: this one is searched for general text and m_IMPL_Name for names.
		/// </summary>
		IMPL m_IMPL = new IMPL();
		IMPL m_IMPL_Name = new IMPL();
		//----------------------------------------------------------------------


		//----------------------------------------------------------------------
		/// <summary>
		/// 생성자
		/// </summary>
		public StringFilter()
		{
			TextAsset txt_doc = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.TABLE, "filter_string") as TextAsset;
			
			AddSlang(txt_doc);

			TextAsset txt_doc_Name = JalroRio.ResourceLoader.GetPrefab(JalroRio.ResourceLoader.DATA.TABLE, "filter_string_name") as TextAsset;


			// When the name list asset cannot be loaded, the general list is loaded into the name
			// trie as well, so name checks still catch every general word.
			if(txt_doc_Name != null)
			{
				AddSlangName(txt_doc_Name);
			}
			else
			{
				AddSlangName(txt_doc);
			}
		}
		/// <summary>
		/// 필터 객체
		/// </summary>
		public static StringFilter Instance
		{
			get
			{
				// Built on first access, so the word assets load the first time any caller needs
				// the filter.
				if (m_instance == null)
					m_instance = new StringFilter();

				return m_instance;
			}
		}
		//----------------------------------------------------------------------


		//----------------------------------------------------------------------
		/// <summary>
		/// 욕설 정보 추가
		/// </summary>
		private void AddSlang(StreamReader file)
		{
			string readData;
			string[] tabSeparated = null;

			// Reads until the end of the stream; each non-empty tab-separated cell becomes its own
			// word, the same as in the TextAsset overload.
			while ((readData = file.ReadLine()) != null)
			{
				tabSeparated = readData.Split('\t');

				for (int i = 0; i < tabSeparated.Length; i++)
				{
					if (!string.IsNullOrEmpty(tabSeparated[i]))
					{
						AddSlang(tabSeparated[i]);
					}
				}
			}
		}
        /// <summary>
        /// 욕설 정보 추가
        /// </summary>
        private void AddSlang(TextAsset file)
        {
            // Every non-empty cell of every line, split on '\n' and then on '\t', is added as a
            // separate word; empty cells from doubled tabs or blank lines are skipped.
            string[] lineSeparated = file.text.Split('\n');
            string[] tabSeparated = null;
            for (int j = 0; j < lineSeparated.Length; j++)            
            {
                 tabSeparated = lineSeparated[j].Split('\t');
                for (int i = 0; i < tabSeparated.Length; i++)
				{
					if (!string.IsNullOrEmpty(tabSeparated[i]))
					{
						AddSlang(tabSeparated[i]);
					}
				}
            }
        }

		/// <summary>
		/// 필터링 체크
		/// </summary>
		/// <param name="original">문자열</param>
		/// <returns>필터링이 필요하면 true, 아니면 false</returns>
		public bool CheckFilterWord(string original, bool isName = false)
		{
			// Names are tested against regex first, and a match fails the name without consulting
			// the trie.
			if(isName && Regex.IsMatch(original, regex))
			{
				return true;
			}

			string convert = ConversionString(original);
			List<convertString> convert_list;

			if (!isName)
				convert_list = GetConvertList(convert);
			else
				convert_list = GetConvertListName(convert);

			// A hit in the unmodified text decides the result at once; the stripped search below
			// runs only when nothing was found.
			if (convert_list.Count > 0)
			{
				return true;
			}

			// Second try with all replace_words characters removed, so "A.B" is searched as "AB".
			string result = SplitData(original);

			convert = ConversionString(result);

			if (!isName)
				convert_list = GetConvertList(convert);
			else
				convert_list = GetConvertListName(convert);

			return convert_list.Count > 0;
		}


		/// <summary>
		/// 욕설 필터
		/// </summary>
		/// <param name="original">문자열</param>
		/// <param name="replace_">대체문자</param>
		/// <returns>대체문자가 적용된 문자열</returns>
		public string Filter(string original, char replace_ = '*', bool isName = false)
		{
			// Filled by SplitData with the indexes each stripped character held, so the characters
			// can be put back after masking.
			Dictionary<string, List<int>> insert = new Dictionary<string, List<int>>();

			string convert = ConversionString(original);
			List<convertString> convert_list;

			if (!isName)
				convert_list = GetConvertList(convert);
			else
				convert_list = GetConvertListName(convert);

			// Masks hits in the original text by their index in the upper-cased copy; overlapping
			// hits just mask the same characters again.
			for (int i = 0; i < convert_list.Count; ++i)
				original = Replace(original.ToCharArray(), replace_, convert_list[i].start, convert_list[i].count);

			// The masked text is stripped and searched again. Example: with the word AB, "A-B" has
			// no hit in the first pass, strips to "AB", is masked to "**", and becomes "*-*" after
			// reinsertion.
			string result = SplitData(original, insert);

			convert = ConversionString(result);

			if (!isName)
				convert_list = GetConvertList(convert);
			else
				convert_list = GetConvertListName(convert);

			for (int i = 0; i < convert_list.Count; ++i)
				result = Replace(result.ToCharArray(), replace_, convert_list[i].start, convert_list[i].count);

			// Separators go back in the reverse of the order SplitData removed them, each in
			// ascending position, so every index refers to the text as it stood when that
			// separator was still present.
			for (int i = replace_words.Length - 1; i >= 0; --i)
			{
				string replace = replace_words[i];

				if (insert.ContainsKey(replace))
				{
					for (int j = 0; j < insert[replace].Count; ++j)
						result = result.Insert(insert[replace][j], replace);
				}
			}

			return result;
		}

		/// <summary>
		/// 공백, 띄어쓰기 제거
		/// </summary>
		/// <param name="orginal">문자열</param>
		/// <param name="insert">삽입 정보</param>
		/// <returns>공백 과 띄어쓰기가 제거된 문자열</returns>
		private string SplitData(string original, Dictionary<string, List<int>> insert = null)
		{
			// Each pass removes one separator from the previous pass's output. The positions
			// recorded for a separator are therefore indexes in the text with earlier separators
			// already gone and later ones still present.
			StringBuilder stringBuilder = new StringBuilder();

			string orginal_update = original;

			for (int i = 0; i < replace_words.Length; ++i)
			{
				stringBuilder.Length = 0;

				string ch = replace_words[i];

				string[] words = orginal_update.Split(ch.ToCharArray());

				for (int j = 0; j < words.Length; ++j)
				{
					if (insert != null && j + 1 < words.Length)
					{
						if (!insert.ContainsKey(ch))
							insert.Add(ch, new List<int>());

						// Positions are cumulative: the first occurrence sits at the length of the
						// first piece, and each later one sits one past the previous plus the
						// piece in between, so "a b c" gives 1 and 3. Each separator appears once
						// in replace_words, so its list starts empty here.
						if (j == 0)
							insert[ch].Add(words[j].Length);
						else
							insert[ch].Add(insert[ch][j - 1] + words[j].Length + 1);
					}

					stringBuilder.Append(words[j]);
				}

				orginal_update = stringBuilder.ToString();
			}

			return stringBuilder.ToString();
		}

		/// <summary>
		/// 필터링할 리스트 만들기
		/// </summary>
		/// <param name="original">문자열</param>
		/// <returns>필터가 필요한 문자 목록</returns>
		private List<convertString> GetConvertList(string original)
		{
			List<convertString> convert_string_list = new List<convertString>();

			// Tries every start index and records the longest word that begins there, so
			// overlapping hits are all listed; with the word AB, "ABAB" gives (0,2) and (2,2).
			for (int i = 0; i < original.Length; i++)
			{
				int match = Match(original.Substring(i, original.Length - i));

				if (match > 0)
				{
					convert_string_list.Add(new convertString(i, match));
				}
			}

			return convert_string_list;
		}

		/// <summary>
		/// 욕설 정보 추가
		/// </summary>
		/// <param name="slang">욕설</param>
		private void AddSlang(string slang)
		{
			if (string.IsNullOrEmpty(slang))
				return;

			// Words are stored upper-cased, and the searched text is upper-cased too, so matching
			// ignores letter case.
			string source = ConversionString(slang);
 
			FilterNode node = m_IMPL.Root;

			for (int i = 0; i < source.Length; i++)
			{
				if (node == null)
					break;

				node = node.AddChild(source[i]);
			}

			// Marks the node reached by the last character as the end of a word; if the walk ended
			// on null, nothing is marked.
			if (node != null)
				node.IsLeafNode = true;
		}

		/// <summary>
		/// 욕설 체크
		/// </summary>
		/// <param name="text">문자열</param>
		/// <returns>욕설이 있는 경우 욕설의 마지막의 인덱스, not found인 경우 0</returns>
		private int Match(string text)
		{
			// Walks down the trie from text's first character and keeps the length up to the
			// deepest word end it passed. With the words AB and ABC, "ABCD" returns 3, and text
			// that does not begin a word returns 0.
			FilterNode node = m_IMPL.Root;
			int matchIndex = 0;

			for (int i = 0; i < text.Length; i++)
			{
				node = node.FindChild(text[i]);

				if (node == null)
					break;

				if (node.IsLeafNode == true)
					matchIndex = i + 1;
			}

			return matchIndex;
		}

        /// <summary>
        /// Same scan as GetConvertList, but against the name trie.
        /// </summary>
        private List<convertString> GetConvertListName(string original)
		{
			List<convertString> convert_string_list = new List<convertString>();

			for (int i = 0; i < original.Length; i++)
			{
				int match = MatchName(original.Substring(i, original.Length - i));

				if (match > 0)
				{
					convert_string_list.Add(new convertString(i, match));
				}
			}

			return convert_string_list;
		}
		/// <summary>
		/// Same parsing as AddSlang(TextAsset), feeding the name trie.
		/// </summary>
		private void AddSlangName(TextAsset file)
		{
			string[] lineSeparated = file.text.Split('\n');
			string[] tabSeparated = null;
			for (int j = 0; j < lineSeparated.Length; j++)            
			{
				tabSeparated = lineSeparated[j].Split('\t');
				for (int i = 0; i < tabSeparated.Length; i++)
				{
					if (!string.IsNullOrEmpty(tabSeparated[i]))
					{
						AddSlangName(tabSeparated[i]);
					}
				}
			}
		}


		/// <summary>
		/// Same as AddSlang(string), but builds into m_IMPL_Name.
		/// </summary>
		private void AddSlangName(string slang)
		{
			if (string.IsNullOrEmpty(slang))
				return;

			string source = ConversionString(slang);
 
			FilterNode node = m_IMPL_Name.Root;

			for (int i = 0; i < source.Length; i++)
			{
				if (node == null)
					break;

				node = node.AddChild(source[i]);
			}

			if (node != null)
				node.IsLeafNode = true;
		}

		/// <summary>
		/// Same longest-match walk as Match, over the name trie.
		/// </summary>
		private int MatchName(string text)
		{
			FilterNode node = m_IMPL_Name.Root;
			int matchIndex = 0;

			for (int i = 0; i < text.Length; i++)
			{
				node = node.FindChild(text[i]);

				if (node == null)
					break;

				if (node.IsLeafNode == true)
					matchIndex = i + 1;
			}

			return matchIndex;
		}

        /// <summary>
		/// 필터링할 부분이 대체됨
		/// </summary>
		/// <param name="charArray">문자열 캐릭터 Array</param>
		/// <param name="replace_">대체 규격문자</param>
		/// <param name="start">필터링할 시작 Index</param>
		/// <param name="count">필터링할 개수</param>
		/// <returns>대체문자가 적용된 문자열</returns>
		private string Replace(Char[] charArray, char replace_, int start, int count)
		{
			// Writes the mask over count characters from start and builds a new string; start and
			// count come from the upper-cased copy and are applied to this array by index.
			for (int i = start; i < start + count; i++)
			{
				charArray[i] = replace_;
			}

			return new string(charArray);
		}

		/// <summary>
		/// 문자를 대문자로 바꿔줌
		/// </summary>
		/// <param name="text">문자열</param>
		/// <returns>대문자로 변환된 문자열</returns>
		private string ConversionString(string text)
		{
			// ToUpper follows the current culture; stored words and searched text both pass
			// through here, so they are compared in the same form.
			return text.ToUpper();
		}
	}	
}
