/*
 * Fills the result screen from the positional argument array that UIResult_Manager.Activate passes
 * in. Init takes the mode from BattleManager and the result from args[1], then resets the UI. It
 * unpacks the mode-specific slots of args into UIResult_UI and turns reward JSON into treasure-box
 * items through Set_Reward. Unless the mode is DEFENCE, Set_Exp computes the avatar's gained
 * experience before the avatar is spawned. The manager and UI are reached only through the static
 * UIResult_Manager.instance, so Init must run while the manager is enabled.
 */
using System;
using LitJson;
using UnityEngine;
using JalroRio;

public class UIResult_Model : MonoBehaviour
{
    /// <summary>
    /// Set_Exp overwrites this with the unit's table maximum; 999 holds only until then.
    /// </summary>
    int avatar_max_level = 999;
    int avatar_add_exp;
    int avatar_added_exp;
    int avatar_max_exp;

    int stage_idx;

    /// <summary>
    /// Reused across results, one slot per reward entry, so a reward list must have at most eight
    /// entries.
    /// </summary>
    ItemData[] reward_item_data = new ItemData[8];
    string[] first_reward_item_type = new string[3];
    int[] first_reward_item_cnt = new int[3];

    bool first_clear = false;
    TableUnit.Data dataUnit;
    TableUnitCostume.Data dataUnitCostume;

    UIResult_Manager manager
    {
        get
        {
            return UIResult_Manager.instance;
        }
    }

    UIResult_UI UI
    {
        get
        {
            return UIResult_Manager.instance.UI;
        }
    }

    /// <summary>
    /// Computes the experience gained this battle from the level and experience before it (args[2],
    /// args[3]) and the selected avatar's current values. If the level is unchanged, the gain is
    /// the difference. Otherwise it sums the rest of the first level, every full level in between,
    /// and the current experience. Example: level 3 with 40 before, level 5 with 10 now, need 100
    /// at level 3 and 150 at level 4: 60 + 150 + 10 = 220.
    /// </summary>
    void Set_Exp(params object[] args)
    {
        int current_illa_level_before = (int)args[2];
        int current_illa_exp_before = (int)args[3];
        int current_illa_level = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level;
        int current_illa_exp = GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;

        TableLevel table_level = SingletonBase<TableManager>.Instance.Get<TableLevel>();

        //Avatar
        TableLevel.Data data_avatar_level = table_level.GetData(current_illa_level);

        dataUnit = SingletonBase<TableManager>.Instance.Get<TableUnit>().GetData(GlobalBase<UserDataManager>.Instance.GetSelectedAvatarIDX());
        dataUnitCostume = SingletonBase<TableManager>.Instance.Get<TableUnitCostume>().GetData(GlobalBase<UserDataManager>.Instance.GetSelectedAvatarCostumeIdx());

        // The bar's maximum is the requirement of the current level, not the old one.
        avatar_max_exp = data_avatar_level.avatar_need_exp;
        avatar_max_level = dataUnit.unit_level_max;
        if (current_illa_level_before == current_illa_level)
        {
            avatar_add_exp = current_illa_exp - current_illa_exp_before;
        }
        else
        {
            // Walks each level from the old one up to, but not including, the current one. The
            // first pass assigns rather than adds, so any earlier value of avatar_add_exp is
            // discarded.
            for (int i = current_illa_level_before; i < GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_Level; i++)
            {
                data_avatar_level = table_level.GetData(i);
                if (i == current_illa_level_before)
                {
                    avatar_add_exp = data_avatar_level.avatar_need_exp - current_illa_exp_before;
                }
                else
                {
                    avatar_add_exp += data_avatar_level.avatar_need_exp;
                }
            }

            avatar_add_exp += GlobalBase<UserDataManager>.Instance.GetSelectedAvatar().Unit_EXP;
        }
    }

    /// <summary>
    /// For each reward JSON entry, builds an ItemData, looks up its sprite, atlas and display name,
    /// and adds it as a slot in the treasure box, which is closed first. Null or empty input leaves
    /// the box untouched.
    /// </summary>
    void Set_Reward(JsonData jsonReward)
    {

        if (jsonReward != null && jsonReward.Count > 0)
        {
            UI.tresurebox.SlotClosed();
            for (int i = 0; i < jsonReward.Count; ++i)
            {
                if (reward_item_data[i] == null)
                {
                    reward_item_data[i] = new ItemData();
                }
                reward_item_data[i].UpdateData(jsonReward[i]);
				string sAltasName = string.Empty;
				string name = GlobalFunction.GetItemSpriteName (reward_item_data [i].ItemType, reward_item_data [i].ItemIdx,ref sAltasName,true);
                UIAtlas itemAtlas = AtlasManager.Instance.GetAtlas (sAltasName);

                bool bDuplication = false;
                string reward_item_name = string.Empty;

                // Only minions take their name from the unit table and a duplicate flag from card
                // ownership. Every other item takes its name from the define-string table and is
                // never marked as a duplicate.
                switch(reward_item_data[i].ItemType)
                {
                    case Global.EDEF_ITEM_TYPE.MINION:
                        reward_item_name = GlobalFunction.GetTableUnit (reward_item_data[i].ItemIdx).name;
                        bDuplication = GlobalFunction.IsOwnMinionCard (reward_item_data[i].ItemIdx);
                        break;
                    default:
                        reward_item_name = GlobalFunction.Get_TableDefineSting().GetValue(reward_item_data[i].ItemIdx);
                        break;
                }

				// A failure on one entry is logged with its index, and the loop goes on with the
				// next entry.
				try {
                    // Gold and lime entries are not applied to the user data here; every other
                    // item type is.
                    if(reward_item_data[i].ItemType != Global.EDEF_ITEM_TYPE.GOLD && reward_item_data[i].ItemType != Global.EDEF_ITEM_TYPE.GOLD_OVER &&
                        reward_item_data[i].ItemType != Global.EDEF_ITEM_TYPE.LIME && reward_item_data[i].ItemType != Global.EDEF_ITEM_TYPE.LIME_OVER )
                    GlobalFunction.UpdateUserDataForReward (jsonReward[i]);

					// PVP boxes carry the player's league index; every other mode passes 0.
					if(manager.battleMode == UIResult_Manager.BattleMode.PVP)
                    {
                        UI.tresurebox.Add_Box(GlobalBase<UserDataManager>.Instance.users_league.League_IDX, ref reward_item_data[i], ref itemAtlas, name, reward_item_name, bDuplication, i);
                    }
                    else
                    {
                        UI.tresurebox.Add_Box(0, ref reward_item_data[i], ref itemAtlas, name, reward_item_name, bDuplication, i);
                    }
				} catch (Exception e) {
					Debug.LogError ( "Null is   i:" + i + " ," + e.ToString ());
				}
            }


        }
    }

    /// <summary>
    /// The args layout depends on the mode. args[1] is always the result, args[2] and args[3] feed
    /// Set_Exp in every mode except DEFENCE, and the remaining slots are read case by case below.
    /// The UI is built for the mode before Reset runs, and the battle pools are torn down while the
    /// deck units reload in a coroutine.
    /// </summary>
    public void Init(params object[] args)
    {
        // The mode comes from BattleManager, not from args.
        manager.battleMode = GlobalBase<BattleManager>.Instance.battleMode;
        manager.battleResult = (UIResult_Manager.BattleResult)args[1];

        UI.AddUI(manager.battleMode);

        Reset();

		SingletonBase<UnitPool>.Instance.DestroyMinionPool();
		SingletonBase<BulletManager>.Instance.Unload();

		StartCoroutine(SingletonBase<UnitPool>.Instance.Load_DeckUnit(true));
		GlobalBase<BattleManager>.Instance.isPlayingBattle = false;
        GlobalBase<DefenceManager>.Instance.state = DEFENCE_STATE.BATTLE_END;
        GlobalBase<DefenceManager>.Instance.Reset();

        bool bAvatarSpawn = true;

        UI.set_Title(manager.battleResult);

        switch (manager.battleMode)
        {
            case UIResult_Manager.BattleMode.PVE:
                // PVE reads ranking points from args[4] and honor points from args[5]. Reward
                // items (args[6]) and gold and lime JSON (args[8]) are read only on a win. On a
                // loss, or when that JSON is null, the gold and lime slots stay null.
                int rewardRankingPoint = (int)args[4];
                int rewardHonorPoint = (int)args[5];
                UI_Result.SLOT_Data gold = null;
                UI_Result.SLOT_Data lime = null;

                if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                {
                    JsonData pveResult = (JsonData)args[8];
                    if (pveResult != null)
                    {
                        int rewardGold = (int)pveResult["reward_gold"];
                        int rewardLime = (int)pveResult["reward_lime"];
                        gold = new UI_Result.SLOT_Data(UI_Result.Reward_Type.GOLD, rewardGold, 0, false, false, 0);
                        lime = new UI_Result.SLOT_Data(UI_Result.Reward_Type.LIME, rewardLime, 0, false, false, 0);
                    }
                }

                UI.SetData_Check(rewardRankingPoint);
                UI.SetData_Result(rewardHonorPoint);
                UI.SetData_Reward(gold, lime);
                JsonData rewards = null;
                if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                {
                    rewards = (JsonData)args[6];
                }
                if (rewards != null)
                    Set_Reward(rewards);
                break;
            case UIResult_Manager.BattleMode.PVP:
            case UIResult_Manager.BattleMode.REVENGE:
                // PVP and REVENGE read args[4] through args[12] for any result, and the reward
                // list in args[13] only on a win. Each GetAvatarAttributeValue call reports
                // whether an avatar attribute applies to that reward under the defeat condition
                // and returns its value by ref; the slot stores that value as a float.
                bool bAttributeOk_Honor = false;
                bool bDuplication_Honor = false;
                double HonorValue = 0;
                bool bAttributeOk_Rank = false;
                bool bDuplication_Rank = false;
                double RankValue = 0;
                bool bAttributeOk_Gold = false;
                bool bIsPlus_Gold = true;
                double GoldValue = 0;
                bool bAttributeOk_Lime = false;
                bool bIsPlus_Lime = true;
                double LimeValue = 0;


                int rewardRankingPointPVP = (int)args[4];
                int rewardHonorPointPVP = (int)args[5];
                int enemyRankingPoint = (int)args[6];
                int enemyHonorIdx = (int)args[7];
                int rewardGoldPVP = (int)args[8];
                int rewardGoldAdditionPVP = (int)args[9];
                int rewardLimePVP = (int)args[10];
                int rewardLimeAdditionPVP = (int)args[11];
                UIBattleSlot_Module.attributeGroup defeat_Condition = (UIBattleSlot_Module.attributeGroup)args[12];

                bAttributeOk_Honor = GlobalFunction.GetAvatarAttributeValue(manager.battleMode, Global.EDEF_ITEM_TYPE.HONOR_POINT, defeat_Condition, ref HonorValue);
                bAttributeOk_Rank = GlobalFunction.GetAvatarAttributeValue(manager.battleMode, Global.EDEF_ITEM_TYPE.RANK_POINT, defeat_Condition, ref RankValue);

                bAttributeOk_Gold = GlobalFunction.GetAvatarAttributeValue(manager.battleMode, Global.EDEF_ITEM_TYPE.GOLD, defeat_Condition, ref GoldValue);
                bAttributeOk_Lime = GlobalFunction.GetAvatarAttributeValue(manager.battleMode, Global.EDEF_ITEM_TYPE.LIME, defeat_Condition, ref LimeValue);

                UI_Result.SLOT_Data pvp_gold = new UI_Result.SLOT_Data(UI_Result.Reward_Type.GOLD, rewardGoldPVP, rewardGoldAdditionPVP, bAttributeOk_Gold, bIsPlus_Gold, (float)GoldValue);
                UI_Result.SLOT_Data pvp_lime = new UI_Result.SLOT_Data(UI_Result.Reward_Type.LIME, rewardLimePVP, rewardLimeAdditionPVP, bAttributeOk_Lime, bIsPlus_Lime, (float)LimeValue);
                // The honor slot is built from the enemy's honor index, and the rank slot from the
                // enemy's ranking points.
                UI_Result.SLOT_Data pvp_honor = new UI_Result.SLOT_Data(UI_Result.Reward_Type.HONOR, enemyHonorIdx, 0, bAttributeOk_Honor, bDuplication_Honor, (float)HonorValue);
                UI_Result.SLOT_Data pvp_rank = new UI_Result.SLOT_Data(UI_Result.Reward_Type.RANK, enemyRankingPoint, 0, bAttributeOk_Rank, bDuplication_Rank, (float)RankValue);

                UI.SetData_Result(pvp_honor, pvp_rank);
                UI.SetData_Reward(pvp_gold, pvp_lime);
                UI.SetData_Check(rewardRankingPointPVP, rewardHonorPointPVP);
                JsonData rewards2 = null;
                if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                {
                    rewards2 = (JsonData)args[13];
                }
                if (rewards2 != null)
                    Set_Reward(rewards2);
                break;
            case UIResult_Manager.BattleMode.CVC:
                // CVC reads stars from args[4] and damage from args[5] only on a win; a loss sets
                // no result data.
                if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                {
                    int cvc_star = (int)args[4];
                    int cvc_damage = (int)args[5];

                    UI.SetData_Result(cvc_star, cvc_damage);
                    UI.SetData_Check(cvc_star, cvc_damage);
                }
                break;
            case UIResult_Manager.BattleMode.DAILY:
                JsonData reward_daily = null;
                if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                {
                    reward_daily = (JsonData)args[4];
                }
                if (reward_daily != null)
                    Set_Reward(reward_daily);
                break;
            case UIResult_Manager.BattleMode.DEFENCE:
                // On a win, DEFENCE passes args[4] and args[5] straight to the reward display. In
                // either result it skips Set_Exp and the avatar spawn.
                if (manager.battleResult == UIResult_Manager.BattleResult.WIN)
                {
                    UI.SetData_Result();
                    UI.SetData_Reward(args[4], args[5]);
                }
                else
                {
                    UI.SetData_Result();
                    UI.SetData_Reward();
                }
                bAvatarSpawn = false;
                break;
            default:
                // For the default case, gold and lime come from args[7] on a win. stage_idx
                // (args[4]) and the reward items (args[5]) are read for both results.
                if (manager.battleResult == UIResult_Manager.BattleResult.LOSE)
                {
                    UI.SetData_Reward(null, null);
                }
                else
                {
                    JsonData battle_result_data = (JsonData)args[7];
                    if (battle_result_data != null)
                    {
                        int rewardGold = (int)battle_result_data["reward_gold"];
                        int rewardLime = (int)battle_result_data["reward_lime"];
                        UI_Result.SLOT_Data nml_gold = new UI_Result.SLOT_Data(UI_Result.Reward_Type.GOLD, rewardGold, 0, false, false, 0);
                        UI_Result.SLOT_Data nml_lime = new UI_Result.SLOT_Data(UI_Result.Reward_Type.LIME, rewardLime, 0, false, false, 0);
                        UI.SetData_Reward(nml_gold, nml_lime);
                    }
                }

                {
                    stage_idx = (int)args[4];
                    JsonData rewardItems = (JsonData)args[5];
                    Set_Reward(rewardItems);
                }
                break;
        }

        // Set_Exp has to run before AvatarSpawn because it loads dataUnitCostume, whose prefab is
        // spawned.
        if (bAvatarSpawn)
		{
			Set_Exp(args);

			UI.AvatarSpawn (dataUnitCostume.prefab, manager.battleResult);
		}

        // The select menu and next button are set up last, once all data is in place.
        UI.selectmenu.Init(manager.battleMode, manager.battleResult);
        UI.NextBtn_State(true);
    }

    /// <summary>
    /// Closes every panel, the select menu and the treasure box, so the new result is filled into a
    /// cleared screen.
    /// </summary>
    void Reset()
    {
        UI.AllClose();
        UI.selectmenu.Closed();
        UI.tresurebox.gameObject.SetActive(false);
        UI.Reset();
    }
}
