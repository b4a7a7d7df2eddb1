/*
 * Loads popup guide definitions into a dictionary keyed by idx, and each Data parses its own CSV
 * row in its constructor. A row holds a guide type and value, two check type/value pairs, title
 * and description string indices, art names and three button type/value/index triples. Title and
 * description text are looked up through GlobalFunction.GetString each time the properties are
 * read, not at load time.
 */
using UnityEngine;
using System.Collections.Generic;
using JalroRio;

public class TablePopupGuide : TableBase 
{
	/// <summary>
	/// Fixed sizes of the check and button arrays in Data; the matching CSV cells are read as
	/// arrays.
	/// </summary>
	static int CheckTypeMax = 2;
	static int ButtonTypeMax = 3;

	[System.Serializable]
	public class Data
	{
		public int												idx;

		public UIPopupGuide.EPopupGuide_Type					popup_guide_type;
		public int												popup_guide_value;

		/// <summary>
		/// These arrays are sized here, before Read runs, because the check and button loops write
		/// into them by index.
		/// </summary>
		public UIPopupGuide.ECheck_Type[]						check_type = new UIPopupGuide.ECheck_Type[CheckTypeMax];
		public int[]											check_value = new int[CheckTypeMax];

		public int 												title_idx;
		public int												desc_idx;

		public string											atlas;
		public string											sprite_name;

		public UIPopupGuide.EButton_Type[]						button_type = new UIPopupGuide.EButton_Type[ButtonTypeMax];
		public int[]											button_value = new int[ButtonTypeMax];
		public int[]											button_idx = new int[ButtonTypeMax];

		/// <summary>
		/// Parses row nRows straight away.
		/// </summary>
		public Data(CSVLoader csvLoader, int nRows)
		{
			Read(csvLoader, nRows);
		}

		#region GetString
		public string title
		{
			get { return GlobalFunction.GetString(this.title_idx); }
		}

		public string desc
		{
			get { return GlobalFunction.GetString(this.desc_idx); }
		}
		#endregion

		public void Read(CSVLoader csvLoader, int nRows)
		{
			// Column counter; every read advances it, so the reads must keep the CSV column order.
			int nIndex = 0;

			int temp_int = 0;
			string temp_string;

			#region Read Common Info
			{
				csvLoader.ReadValue(nIndex++, nRows, 0, out idx);

				#region popup_guide_type
				temp_int = 0;
				csvLoader.ReadValue(nIndex++, nRows, 0, out temp_int);
				try
				{
					this.popup_guide_type = (UIPopupGuide.EPopupGuide_Type) temp_int;
				}
				catch
				{}
				#endregion

				csvLoader.ReadValue(nIndex++, nRows, 0, out this.popup_guide_value);
				
				#region check_type
				int[] checkTypes = new int[CheckTypeMax];
				// One cell yields an array of ints, and each one is cast into check_type by
				// position. If the loop throws, the catch swallows the exception and the later
				// slots keep their default.
				csvLoader.ReadValue(nIndex++, nRows, 0, ref checkTypes);
				try
				{
					for(int i = 0; i < checkTypes.Length; ++i)
					{
						this.check_type[i] = (UIPopupGuide.ECheck_Type) checkTypes[i];
					}
						
				}
				catch
				{
				}
				#endregion

				// check_value, button_value and button_idx are passed by ref, so ReadValue can
				// write into or replace the arrays created by the field initializers.
				csvLoader.ReadValue(nIndex++, nRows, 0, ref this.check_value);
	

				csvLoader.ReadValue(nIndex++, nRows, 0, out title_idx);
				csvLoader.ReadValue(nIndex++, nRows, 0, out desc_idx);	

				temp_string = string.Empty;
				csvLoader.ReadValue(nIndex++, nRows, string.Empty, out temp_string);
				this.atlas = temp_string;

				temp_string = string.Empty;
				csvLoader.ReadValue(nIndex++, nRows, string.Empty, out temp_string);
				this.sprite_name = temp_string;
			
				#region button_type
				int[] buttonTypes = new int[ButtonTypeMax];
				csvLoader.ReadValue(nIndex++, nRows, 0, ref buttonTypes);
				try
				{
					for(int i = 0; i < buttonTypes.Length; ++i)
					{
						this.button_type[i] = (UIPopupGuide.EButton_Type) buttonTypes[i];
					}
					
				}
				catch
				{
				}
				#endregion

				csvLoader.ReadValue(nIndex++, nRows, 0, ref button_value);
				csvLoader.ReadValue(nIndex++, nRows, 0, ref button_idx);
			}
			#endregion
		}

	}

	public Dictionary<int, Data> dict = new Dictionary<int, Data>();

	public TablePopupGuide()
	{
	}

	public override void Read(CSVLoader csvLoader)
	{
		dict.Clear();

		for (int nRow = 0; nRow < csvLoader.Rows; ++nRow)
		{
			Data data = new Data(csvLoader, nRow);
			// Dictionary.Add throws on a repeated idx.
			dict.Add(data.idx, data);
		}
	}

	public bool IsContainsKey(int idx)
	{
		return dict.ContainsKey(idx);
	}

	public Data GetData(int idx)
	{
		if (!IsContainsKey(idx))
		{
			return null;
		}

		return dict[idx];
	}
}
