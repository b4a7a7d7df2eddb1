/*
 * Loads localized strings from CSV: column 0 holds the key and the text comes from the column for
 * the current language. On lookup, keys are trimmed, literal \n and \v escapes become real
 * characters, and \v splits the text into segments. A segment containing string_idx is replaced by
 * the lookup of the key that follows the marker, so one string can embed another.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Text;

public class TableDefineString : JalroRio.TableBase {
	
	private readonly string kReplaceString = "string_idx";
	
	public Dictionary<string, string> dict = new Dictionary<string, string>();
	
	public TableDefineString() {
	}

    public override void Read(JalroRio.CSVLoader csvLoader) {
		dict.Clear();
		string key;
		string value;
		// Column 0 of the data is the key, so language n reads CSV column n + 1. Example: language
		// 2 reads column 3, but if 2 is not below Cols it falls back to column 1.
		int column = (int)JalroRio.ResourceLoader.language;
		if (column >= csvLoader.Cols) {
			column = 0;
		}
		
		for (int row = 0; row < csvLoader.Rows; row++) {
			csvLoader.ReadValue<string>(0, row, string.Empty, out key);
			csvLoader.ReadValue<string>(1 + column, row, string.Empty, out value);
			
			// A repeated key makes Add throw.
			dict.Add(key, value);
		}
    }
	
    public bool IsContainsKey(string key) {
        return dict.ContainsKey(key);
    }
    
    public bool IsContainsKey(int key) {
        return dict.ContainsKey(key.ToString());
    }
    
    public string GetValue(string key) {
        return GetValueProc(key);
    }
    
    public string GetValue(int key) {
        return GetValue(key.ToString());
    }
    
    private string GetValueProc(string strKey) {
        // Null or empty keys and unknown keys give an empty string; surrounding spaces are trimmed
        // before the lookup.
        if (string.IsNullOrEmpty(strKey))
            return string.Empty;
        
        strKey = strKey.Trim();

        if (!IsContainsKey(strKey))
        {
            return string.Empty;
        }
        
        string strValue = dict[strKey];
        if (string.IsNullOrEmpty(strValue))
        {
            strValue = string.Empty;
        }
        else
        {			
			// Converts the two-character text \n in the CSV into a real newline.
			strValue = strValue.Replace("\\n", "\n");
        }
        
        strValue = CheckReplaceString(strValue);
        return strValue;
    }

    /// <summary>
    /// Example: "Reward:\vstring_idx42" splits into "Reward:" and "string_idx42" and becomes
    /// "Reward:" followed by GetValue("42"). Only text after the last marker in a segment is used
    /// as the key, and empty segments are dropped.
    /// </summary>
    private string CheckReplaceString(string pValue) {
		if (string.IsNullOrEmpty(pValue))
            return pValue;
        
        pValue = pValue.Replace("\\v", "\v");
        string[] Values = pValue.Split(new char[] { '\v' });
        StringBuilder sb = new StringBuilder();
		
		for (int index = 0; index < Values.Length; ++index)
        {
            if (string.IsNullOrEmpty(Values[index]))
                continue;
			
			if (Values[index].Contains(kReplaceString))
            {
                int nIndex = Values[index].LastIndexOf(kReplaceString);
                string strKey = Values[index].Remove(0, nIndex + kReplaceString.Length);
                // The nested value goes through GetValue again, so it gets the same escape
                // handling and substitution.
                sb.Append(GetValue(strKey));
            }
            else
			{
                sb.Append(Values[index]);
			}
        }
        
        return sb.ToString();
    }
}
