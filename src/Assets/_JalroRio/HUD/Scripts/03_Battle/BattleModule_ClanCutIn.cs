/*
 * Plays the battle-entry cut-in and starts the battle when it finishes. Initalize makes sure a
 * BattleStart component exists on this object for every listed battle type. Open starts the
 * BATTLE_ENTRY direction and plays BattleStart 0.3 s later. When the direction completes,
 * onDirectionComplete moves the defence state to BATTLE, applies the target avatar's passive
 * skills, then releases and hides BattleStart. It finally clears PAUSE and sets PLAYING on the
 * battle UI for the current type, and for a replay it also starts playback.
 */
using JalroRio;
using UnityEngine;


public class BattleModule_ClanCutIn : BattleModule_Base, IBattle_Module
{
    private NguiAnim[] battleStartAnimations;
    private BattleStart battleStart;

    public void Initalize(BattleType btype)
    {
        Battletype = btype;
        switch (btype)
        {
            case BattleType.PVE:
            case BattleType.PVP:
            case BattleType.CLAN:
            case BattleType.RECORD:
            case BattleType.REVENGE:
            case BattleType.DAILY:
            case BattleType.DEFENCE:
                // BattleStart is fetched, or added when absent, only while the field is null.
                // onDirectionComplete sets it back to null, so a later Initalize finds or adds it
                // again.
                if(battleStart == null)
                {
                    battleStart = GetComponent<BattleStart>();
                    if(battleStart == null)
                    {
                        battleStart = gameObject.AddComponent<BattleStart>();
                    }
                }
                break;
        }
    }

    //오픈
    public void Open()
    {
        // onDirectionComplete is passed as the completion callback for the BATTLE_ENTRY direction.
        SingletonBase<DirectionManager>.Instance.Action(DirectionManager.DirectionType.BATTLE_ENTRY, onDirectionComplete);

        if (battleStart != null)
        {
            battleStart.gameObject.SetActive(true);
            // Play is deferred by 0.3 s through LeanTween.delayedCall.
            LeanTween.delayedCall(0.3f, () =>{ battleStart.Play(); });
        }
    }

    //리셋
    public void Reset()
    {
        
    }

    //끄기
    public void Closed()
    {
        if(battleStartAnimations != null)
        {
            for(int index = 0; index < battleStartAnimations.Length; index++)
            {
                battleStartAnimations[index].MoveOut();
            }
        }
    }

    //업데이트
    public void OnUpdate()
    {
    }

    /// <summary>
    /// 화면을 터치하여 스킬이펙트를 사용했을때 호출됩니다.
    /// </summary>
    /// <param name="trSelect">스킬아이콘 트랜스폼 입니다.</param>
    /// <param name="worldPosition">유닛 위치입니다.</param>
    public void OnTabScreen(Transform trSelect, Vector3 worldPosition) { }


    void onDirectionComplete(DirectionManager.DirectionType directionType)
    {
        // Completions of any other direction type are ignored.
        if (directionType == DirectionManager.DirectionType.BATTLE_ENTRY)
        {
            GlobalBase<DefenceManager>.Instance.state = DEFENCE_STATE.BATTLE;

            // Defence passive skills are added only when a target avatar skill set exists.
            if (GlobalBase<UserDataManager>.Instance.targetAvatarSkill != null)
            {
                GlobalBase<DefenceManager>.Instance.Add_AllDefencePassiveSkill(GlobalBase<UserDataManager>.Instance.targetAvatarSkill);
            }

            if (battleStart != null)
            {
                battleStart.OnRelease();
                battleStart.gameObject.SetActive(false);
            }
            // Dropping the reference means a later Open will not play the cut-in until Initalize
            // finds or adds it again.
            battleStart = null;

            switch (Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    // Each case clears the PAUSE bit before assigning PLAYING on the UI manager
                    // fetched through UIManager.Get.
                    SingletonBase<UIManager>.Instance.Get<UIBattlePVEP_Manager>().PlayingState &= ~PlayingStateList.PAUSE;
                    SingletonBase<UIManager>.Instance.Get<UIBattlePVEP_Manager>().PlayingState = PlayingStateList.PLAYING;
                    break;
                case BattleType.CLAN:
                    SingletonBase<UIManager>.Instance.Get<UIBattleClan_Manager>().PlayingState &= ~PlayingStateList.PAUSE;
                    SingletonBase<UIManager>.Instance.Get<UIBattleClan_Manager>().PlayingState = PlayingStateList.PLAYING;
                    break;
                case BattleType.RECORD:
                    SingletonBase<UIManager>.Instance.Get<UIBattleRecordPlay2_Manager>().PlayingState &= ~PlayingStateList.PAUSE;
                    SingletonBase<UIManager>.Instance.Get<UIBattleRecordPlay2_Manager>().PlayingState = PlayingStateList.PLAYING;
                    // Replay playback begins only after its UI has been switched to PLAYING.
                    CommanderManager.instance.recordManager.PlayRecord();
                    break;
                case BattleType.DAILY:
                    SingletonBase<UIManager>.Instance.Get<UIBattleDaily_Manager>().PlayingState &= ~PlayingStateList.PAUSE;
                    SingletonBase<UIManager>.Instance.Get<UIBattleDaily_Manager>().PlayingState = PlayingStateList.PLAYING;
                    break;
                case BattleType.DEFENCE:
                    SingletonBase<UIManager>.Instance.Get<UIBattleDefence_Manager>().PlayingState &= ~PlayingStateList.PAUSE;
                    SingletonBase<UIManager>.Instance.Get<UIBattleDefence_Manager>().PlayingState = PlayingStateList.PLAYING;
                    break;
            }
        }
    }
    
    public void OnRelease()
    {
        // Each animation is released and its slot nulled before the array itself is dropped.
        if (battleStartAnimations != null)
        {
            for (int _index = 0; _index < battleStartAnimations.Length; _index++)
            {
                battleStartAnimations[_index].Release();
                battleStartAnimations[_index] = null;
            }
            battleStartAnimations = null;
        }
    }
}
