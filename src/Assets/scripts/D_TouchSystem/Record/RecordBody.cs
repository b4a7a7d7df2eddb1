/*
 * Defines the serializable entries of a record: a base class holding the entry kind, a time value
 * and an Hp value, plus one subclass per kind of entry. Each subclass's full constructor copies
 * its arguments into fields and stamps the matching TYPES value. UNITSPAWN is the exception,
 * because it takes the kind as an argument. Each class also has a parameterless constructor that
 * leaves every field at its default, so types reads as MINIONSPAWN (value 0) until something
 * assigns it.
 */
using System;
using UnityEngine;

[System.Serializable]
public class RecordBody 
{
	
	/// <summary>
	/// Identifies which subclass and event an entry is, so code holding a RecordBody can decide
	/// what to cast it to.
	/// </summary>
	public TYPES types;

	public float Timer;

	/// <summary>
	/// No constructor shown sets Hp, so it stays 0 unless it is assigned after construction.
	/// </summary>
	public int Hp;

	/// <summary>
	/// Stored as int in declaration order: MINIONSPAWN is 0, USE_DRAGSKILL is 3 and OVER is 6.
	/// Inserting or reordering members shifts the numbers of every later member, and any stored
	/// entry would then read as a different kind.
	/// </summary>
	public enum TYPES : int
	{
		MINIONSPAWN,
		AVATARSPAWN,
		USE_TARGETSKILL,
		USE_DRAGSKILL,
		MOVEPOINT,
		MOVETARGET,
		OVER,
		BACKBUTTON_OVER,
		USE_DRAGSKILLCLICK,
		USE_DRAGSKILLCANCEL,
		MOVE_SQUADPOINT,
		MOVE_SQUADTARGET,
		INTERPOLATION,
		SEARCH_TARGET,
		ONREACHED,
		DIE,
		DEFMINIONSAPWN,
		DEFAVATARSPAWN
	}
}


[System.Serializable]
public class UNITSPAWN : RecordBody
{
	
	public ushort idx;

	public byte lv;

	public sbyte slotnum;
	
	public float x;
	
	public float y;
	
	public float z;
	
	public byte layer;

	public string uidx;

	public string objname;

	public byte cost;

	public int rCost;
	
	/// <summary>
	/// The kind comes from the caller, so this one class serves whichever TYPES value is passed.
	/// unitname is stored in objname, and cost and rCost start at 0.
	/// </summary>
	public UNITSPAWN(float timer, ushort idx, byte lv, sbyte slotnum, float x, float y, float z, byte layer, string uidx, string unitname, TYPES types)
	{
		Timer = timer;
		this.lv = lv;
		this.idx = idx;
		this.x = x;
		this.y = y;
		this.z = z;
		this.layer = layer;
		this.uidx = uidx;
		this.slotnum = slotnum;
		this.types = types;
		objname = unitname;
		cost = 0;
		rCost = 0;

	}


	public UNITSPAWN() :base()
	{

	}
}


[System.Serializable]
public class SEARCHTARGET : RecordBody
{
	public string OwnUnit;

	public byte myLayer;

	public string myuIdx;

	public SEARCHMOUDLE SearchMoudle;

	public string TargetName;

	public byte targetLayer;

	public string targetuIdx;

	public Global.BldgType BldgType;

	public float tpointx, tpointy, tpointz;

	/// <summary>
	/// Parameter order differs from field order: targetname comes after targettype, and tx, ty, tz
	/// fill tpointx, tpointy, tpointz. types is always SEARCH_TARGET.
	/// </summary>
	public SEARCHTARGET(float timer, string ownunit, byte mylayer, string myuidx, SEARCHMOUDLE moudle, byte targetlayer,  string targetuidx, Global.BldgType targettype, string targetname, float tx, float ty, float tz)
	{
		OwnUnit = ownunit;
		myLayer = mylayer;
		myuIdx = myuidx;
		SearchMoudle = moudle;
		targetLayer = targetlayer;
		targetuIdx = targetuidx;
		Timer = timer;
		BldgType = targettype;
		TargetName = targetname;
		types = TYPES.SEARCH_TARGET;
		tpointx = tx;
		tpointy = ty;
		tpointz = tz;
	}

	public SEARCHTARGET ()
	{

	}

	/// <summary>
	/// Stored as int: NORMAL 0, HEAL 1, SKY 2.
	/// </summary>
	public enum SEARCHMOUDLE : int
	{
		NORMAL,
		HEAL,
		SKY
	}

}

[System.Serializable]
public class UnitorBuild_Destroy : RecordBody
{
	
	public string objname;

	public byte layer;

	public string uidx;

	public Global.BldgType category;

	public int idx;

	public byte cost;

	public int rCost;
	
	/// <summary>
	/// Sets only the time, name, layer, uidx and category, and stamps DIE. idx, cost and rCost keep
	/// their default 0.
	/// </summary>
	public UnitorBuild_Destroy(float timer, string objname, byte layer, string uidx, Global.BldgType category)
	{
		Timer = timer;
		this.objname = objname;
		this.layer = layer;
		this.uidx = uidx;
		this.category = category;
		types = TYPES.DIE;
		
	}


	public UnitorBuild_Destroy()
	{

	}
}


[System.Serializable]
public class OnReached : RecordBody
{
	public string unitname;
	
	public byte layer;
	
	public string uIdx;
	
	public float x;
	
	public float y;
	
	public float z;
	
	/// <summary>
	/// ownUnit, myLayer and myuIdx are stored as unitname, layer and uIdx. types is fixed to
	/// ONREACHED.
	/// </summary>
	public OnReached(float timer, string ownUnit, byte myLayer, string myuIdx, float x, float y, float z)
	{
		Timer = timer;
		unitname = ownUnit;
		layer = myLayer;
		uIdx = myuIdx;
		this.x = x;
		this.y = y;
		this.z = z;
		types = TYPES.ONREACHED;
	}

	public OnReached() : base()
	{

	}
}


[System.Serializable]
public class RecordOver : RecordBody
{
	/// <summary>
	/// Carries only the time. It differs from RecordRetreatOver only in its TYPES value, OVER
	/// versus BACKBUTTON_OVER.
	/// </summary>
	public RecordOver(float timer)
	{
		types = TYPES.OVER;
		Timer = timer;
	}

	public RecordOver() : base()
	{

	}
}

[System.Serializable]
public class RecordRetreatOver : RecordBody
{
	public RecordRetreatOver(float timer)
	{
		types = TYPES.BACKBUTTON_OVER;
		Timer = timer;
	}
	
	public RecordRetreatOver() : base()
	{
		
	}
}


[System.Serializable]
public class RecordDragSkillClick : RecordBody 
{
	public byte num;
	
	/// <summary>
	/// num is the only payload. This class has the same layout as RecordDragSkillCancel and differs
	/// only in types.
	/// </summary>
	public RecordDragSkillClick(float timer, byte num)
	{
		Timer = timer;
		this.num = num;
		types = TYPES.USE_DRAGSKILLCLICK;
	}

	public RecordDragSkillClick() : base()
	{

	}
}

[System.Serializable]
public class RecordDragSkillCancel : RecordBody 
{
	public byte num;
	
	public RecordDragSkillCancel(float timer, byte num)
	{
		Timer = timer;
		this.num = num;
		types = TYPES.USE_DRAGSKILLCANCEL;
	}

	public RecordDragSkillCancel() : base()
	{
		
	}
}


[System.Serializable]
public class RecordDragSkill : RecordBody 
{

	public float x;
	
	public float y;
	
	public float z;

	public byte cost;

	public int rCost;

	public byte num;
	
	/// <summary>
	/// Stores num and the point, stamps USE_DRAGSKILL, and zeroes both cost fields.
	/// </summary>
	public RecordDragSkill(float timer, byte num, float x, float y, float z)
	{
		Timer = timer;
		this.num = num;
		this.x = x;
		this.y = y;
		this.z = z;		
		types = TYPES.USE_DRAGSKILL;
		cost = 0;
		rCost = 0;

	}

	public RecordDragSkill() : base()
	{

	}
}

[System.Serializable]
public class RecordMoveSquadPoint : RecordBody 
{
	
	public int minionidx;
	
	public float x;
	
	public float y;
	
	public float z;

	public byte cost;

	public int rCost;
	
	/// <summary>
	/// Same point layout as RecordMovePoint plus minionidx. It stamps MOVE_SQUADPOINT.
	/// </summary>
	public RecordMoveSquadPoint(float timer, int minionidx, float x, float y, float z)
	{
		Timer = timer;
		this.minionidx = minionidx;
		this.x = x;
		this.y = y;
		this.z = z;
		types = TYPES.MOVE_SQUADPOINT;
		cost = 0;
		rCost = 0;
	}


	public RecordMoveSquadPoint() : base()
	{

	}
}

[System.Serializable]
public class RecordMoveSquadTarget : RecordBody 
{
	public string tname;
	
	public int minionidx;

	public byte cost;

	public int rCost;
	
	/// <summary>
	/// Like RecordMoveTarget plus minionidx. It stamps MOVE_SQUADTARGET.
	/// </summary>
	public RecordMoveSquadTarget(float timer, int minionidx, string tname)
	{
		Timer = timer;
		this.minionidx = minionidx;
		this.tname = tname;
		types = TYPES.MOVE_SQUADTARGET;
		cost = 0;
		rCost = 0;
	}

	public RecordMoveSquadTarget() : base()
	{

	}
}

[System.Serializable]
public class RecordMovePoint : RecordBody 
{
	public float x;
	
	public float y;
	
	public float z;

	public byte cost;

	public int rCost;
	
	/// <summary>
	/// Stores the point and stamps MOVEPOINT. cost and rCost start at 0, as in the other move and
	/// skill entries.
	/// </summary>
	public RecordMovePoint(float timer, float x, float y, float z)
	{
		Timer = timer;
		this.x = x;
		this.y = y;
		this.z = z;
		types = TYPES.MOVEPOINT;
		cost = 0;
		rCost = 0;
	}

	public RecordMovePoint() : base()
	{

	}
}

[System.Serializable]
public class RecordMoveTarget : RecordBody 
{
	public string tname;

	public byte cost;

	public int rCost;
	
	/// <summary>
	/// The target is kept by name only, in tname.
	/// </summary>
	public RecordMoveTarget(float timer, string tname)
	{
		Timer = timer;
		this.tname = tname;
		types = TYPES.MOVETARGET;
		cost = 0;
		rCost = 0;
	}

	public RecordMoveTarget() : base()
	{

	}
}
