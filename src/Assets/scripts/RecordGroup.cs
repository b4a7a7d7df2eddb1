/*
 * Holds one recording: a header, a list of offence commands, and interpolation data lists keyed by
 * string. OnRelease releases the header and empties and nulls everything.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RecordGroup
{
    public RecordGroup(RecordHeader header)
    {
        Header = header;
        offenceCmd = new List<RecordBody>();
        DicInterpolation = new Dictionary<string, List<InterpolationData>>();
    }

    /// <summary>
    /// This constructor leaves Header, offenceCmd and DicInterpolation null.
    /// </summary>
    public RecordGroup()
    {
    }

    public RecordHeader Header;
    public List<RecordBody> offenceCmd { get; set; }
    public Dictionary<string, List<InterpolationData>> DicInterpolation;


    public void OnRelease()
    {
        if(Header != null)
        {
            Header.OnRelease();
            Header = null;
        }

        if(offenceCmd != null)
        {
            offenceCmd.Clear();
        }
        offenceCmd = null;

        if(DicInterpolation != null)
        {
            DicInterpolation.Clear();
        }
        DicInterpolation = null;
    }
}
