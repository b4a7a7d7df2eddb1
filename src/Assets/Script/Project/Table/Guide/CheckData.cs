/*
 * Holds one guide condition (a type, a target index and a value), set either directly or from
 * three consecutive cells of a CSV row. The caller's column cursor is passed by ref, so several of
 * these can be read one after another from the same row.
 */
using JalroRio;
using System;

namespace Guide
{
    [Serializable]
    public class CheckData
    {
        public ECheck_Type  check_type;
        public int          target_idx;
        public int          check_value;

        public CheckData(CSVLoader csvLoader, int nRows, ref int nCols) { Read(csvLoader, nRows, ref nCols); }

        public CheckData(ECheck_Type p_check_type, int p_target_idx, int p_check_value)
        {
            check_type = p_check_type;
            target_idx = p_target_idx;
            check_value = p_check_value;
        }

        public void Read(CSVLoader csvLoader, int nRows, ref int nCols)
        {
            string reading_string;
            csvLoader.ReadValue(nCols++, nRows, string.Empty, out reading_string);
            // A blank cell and a name that Enum.Parse rejects both end as NONE, so a bad cell
            // never stops the table load, and the two integer columns are still read so the cursor
            // always advances by three.
            if (string.IsNullOrEmpty(reading_string))
            {
                check_type = ECheck_Type.NONE;
            }
            else
            {
                try
                {
                    check_type = (ECheck_Type)Enum.Parse(typeof(ECheck_Type), reading_string);
                }
                catch
                {
                    check_type = ECheck_Type.NONE;
                }
            }

            csvLoader.ReadValue(nCols++, nRows, 0, out target_idx);
            csvLoader.ReadValue(nCols++, nRows, 0, out check_value);
        }
    }
}
