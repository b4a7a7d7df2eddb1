/*
 * Act_Set holds one act's map layout: position, shadow placement and textures, and stage
 * positions. Made_ActTable is an editor-created asset listing them; GetActData takes a 1-based act
 * index and returns null past the end.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Act_Set
{
    public Vector3 actPos;
    public Vector3 shadowPos;
    public Vector2 shadowSize;
    public Texture2D   shadow;
    public Texture2D   texture;
    public List<Vector2> stagepos;
}


[System.Serializable]
[CreateAssetMenu(menuName = "ACT Table/Create")]
public class Made_ActTable : ScriptableObject
{
    public List<Act_Set> act_Data;

    public Act_Set GetActData(int actIndex)
    {
        if ((act_Data.Count) > (actIndex - 1))
            return act_Data[actIndex - 1];
        else
            return null;
    }
    
}

public class ActTable
{
    // Use this for initialization
    void Start()
    {
        var act_data = Resources.Load<Made_ActTable>("Table/actData");

    }
}
