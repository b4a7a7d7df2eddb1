/*
 * Shows the defence stage banner. Initalize fills stageLabel with one localized string followed by
 * another formatted with the defence table index. Open tweens the panel to Y 0 and Closed tweens
 * it to Y 200, each over half a second. LoadPrefab reuses a matching component on a direct child
 * of parent, or else instantiates the BattleDefenceStage UI prefab there.
 */
using UnityEngine;

public class BattleModule_DefenceStage : BattleModule_Base, IBattle_Module
{
	public UILabel stageLabel;
	public static BattleModule_DefenceStage LoadPrefab(Transform parent)
	{
		if(parent == null)
			return null;

		BattleModule_DefenceStage module = null;
		for (int i = 0; i < parent.childCount; i++)
		{
			Transform tr = parent.GetChild(i);
			module = tr.GetComponent<BattleModule_DefenceStage>();
			if(module != null)
				return module;
		}
		if(module != null)
			return module;

		GameObject goObject = JalroRio.ResourceLoader.GetInstance(JalroRio.ResourceLoader.DATA.UI, "Battle/BattleDefenceStage");	
		goObject.transform.parent = parent;
		goObject.transform.localPosition = Vector3.zero;
		goObject.transform.localRotation = Quaternion.identity;
		goObject.transform.localScale = Vector3.one;
		module = goObject.GetComponent<BattleModule_DefenceStage>();
		return module;
	}

	public void Initalize(BattleType btype)
	{
		Battletype =btype;
		// stageLabel must be assigned in the prefab; the number shown is the raw tableIndex.
		stageLabel.text = GlobalFunction.GetString(10000069) + " " + string.Format(GlobalFunction.GetString(10000070),UIBattleDefence_Manager.instance.tableIndex);
	}

	public void Open()
	{
		LeanTweenY(0f, 0.5f, LeanTweenType.easeOutCubic);
	}

	public void Reset()
	{

	}

	public void Closed()
	{
		LeanTweenY(200, 0.5f, LeanTweenType.easeOutCubic);
	}

	public void OnUpdate()
	{

	}

	public void OnTabScreen(Transform trSelect, Vector3 worldPosition)
	{
	}

	public void OnRelease()
	{
	}
}
