/*
 * Shared base for battle UI modules: it moves a module's animated content, and it lets one module
 * reach its sibling modules. The position helpers and tweens act on the lazily found "Anim" child
 * and on every non-null entry of subAnims, so all of them move together on one axis. The Get
 * properties switch on Battletype to choose which scene manager singleton to ask. They then look
 * the sibling up in that manager's dicMoudle by BattleModule_Type and cast it with as. A subclass
 * has to set Battletype before using any getter, because Battletype alone picks the manager.
 */
using UnityEngine;

public class BattleModule_Base : MonoBehaviour
{
    /// <summary>
    /// Cache for Trans; it stays null until a lookup finds a child named "Anim".
    /// </summary>
    protected Transform trans = null;
    /// <summary>
    /// Extra transforms that get the same X or Y set or tween as the Anim child. A null array and
    /// null entries are skipped, and each entry moves in its own parent's local space.
    /// </summary>
    public Transform[] subAnims;

    /// <summary>
    /// Looks up the child "Anim" on first access and caches it. If no such child exists, the cache
    /// stays null, so the search runs again on every access and callers get null each time; every
    /// helper below checks for that.
    /// </summary>
    protected Transform Trans
    {
        get
        {
            if (trans == null)
            {
                // A plain name without a slash matches only direct children, so an Anim nested
                // deeper is not found.
                trans = this.transform.FindChild("Anim");
            }
            return trans;
        }
    }

    /// <summary>
    /// Sets only the local X of Anim and of each sub-animation and keeps their own Y and Z; for
    /// example, Anim at (10, 5, 0) with posX 40 ends at (40, 5, 0). Running tweens are not
    /// cancelled, so a LeanTween X tween still in progress writes its own value again on its next
    /// update.
    /// </summary>
    protected void SetPosX(float posX)
    {
        if (Trans != null)
        {
            Vector3 pos = Trans.localPosition;
            Trans.localPosition = VVector3.GetVec3(posX, pos.y, pos.z);
        } 
        // Sub-animations are moved even when Anim is missing, so a module with no Anim child can
        // still be positioned through subAnims alone.
        if (subAnims != null)
        {
            for (int i = 0; i < subAnims.Length; i++)
            {
                if (subAnims[i] != null)
                {
                    Vector3 pos = subAnims[i].localPosition;
                    subAnims[i].localPosition = VVector3.GetVec3(posX, pos.y, pos.z);
                }
            }
        }
    } 

    /// <summary>
    /// Y counterpart of SetPosX; it keeps the X and Z of each transform.
    /// </summary>
    protected void SetPosY(float posY)
    {
        if (Trans != null)
        {
            Vector3 pos = Trans.localPosition;
            Trans.localPosition = VVector3.GetVec3(pos.x, posY, pos.z);
        }
        if (subAnims != null)
        {
            for (int i = 0; i < subAnims.Length; i++)
            {
                if (subAnims[i] != null)
                {
                    Vector3 pos = subAnims[i].localPosition;
                    subAnims[i].localPosition = VVector3.GetVec3(pos.x, posY, pos.z);
                }
            }
        }
    }

    /// <summary>
    /// Tweens the local X of Anim and of every sub-animation to goalPosX over time seconds with the
    /// given easing. LeanTween.cancel on a GameObject stops every tween on it, not just X tweens,
    /// so this also cuts off a LeanTweenY still running on the same objects. The cancel keeps two X
    /// tweens from writing the same value at once.
    /// </summary>
    protected void LeanTweenX(float goalPosX, float time, LeanTweenType leanType)
    {
        if (Trans != null)
        {
            LeanTween.cancel(Trans.gameObject);
            LeanTween.moveLocalX(Trans.gameObject, goalPosX, time).setEase(leanType);
        }
        if (subAnims != null)
        {
            for (int i = 0; i < subAnims.Length; i++)
            {
                if (subAnims[i] != null)
                {
                    LeanTween.cancel(subAnims[i].gameObject);
                    LeanTween.moveLocalX(subAnims[i].gameObject, goalPosX, time).setEase(leanType);
                }
            }
        }
    }

    /// <summary>
    /// Y counterpart of LeanTweenX; the parameter named goalPosX is the target local Y here. The
    /// same full cancel applies, so this stops a running X tween too.
    /// </summary>
    protected void LeanTweenY(float goalPosX, float time, LeanTweenType leanType)
    {
        if (Trans != null)
        {
            LeanTween.cancel(Trans.gameObject);
            LeanTween.moveLocalY(Trans.gameObject, goalPosX, time).setEase(leanType);
        }
        if (subAnims != null)
        {
            for (int i = 0; i < subAnims.Length; i++)
            {
                if (subAnims[i] != null)
                {
                    LeanTween.cancel(subAnims[i].gameObject);
                    LeanTween.moveLocalY(subAnims[i].gameObject, goalPosX, time).setEase(leanType);
                }
            }
        }
    }


    /// <summary>
    /// Chooses which battle manager the getters below query. Until a subclass assigns it, it holds
    /// the enum's default value.
    /// </summary>
    protected BattleType Battletype { get; set; }

    /// <summary>
    /// Every getter below follows this pattern: PVE, PVP and REVENGE share UIBattlePVEP_Manager,
    /// while CLAN, RECORD and DAILY each have their own manager. Any Battletype without a case
    /// returns null. The dictionary indexer throws if that manager never registered the key, and as
    /// gives null if the stored module is of another type.
    /// </summary>
    protected BattleModule_Summon GetSummon
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    // PVP and REVENGE read the same PVEP manager as PVE, so those three modes
                    // share one manager instance.
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.SUMMONGAUGE] as BattleModule_Summon;
            }
            // Reached for DEFENCE and for any other unlisted type, so callers must check for null.
            return null;
        }
    }

    /// <summary>
    /// The avatar-skill, avatar, minion, passive-info, skill-cancel and move-unit getters, like
    /// this one, cover only the PVE, PVP, REVENGE, CLAN, RECORD and DAILY cases.
    /// </summary>
    protected BattleModule_AvataSkill GetAvatarSkill
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.AVATARSKILL] as BattleModule_AvataSkill;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.AVATARSKILL] as BattleModule_AvataSkill;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.AVATARSKILL] as BattleModule_AvataSkill;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.AVATARSKILL] as BattleModule_AvataSkill;
            }
            return null;
        }
    }

    protected BattleModule_Avatar GetAvatar
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.AVATAR] as BattleModule_Avatar;
            }
            return null;
        }
    }

    /// <summary>
    /// Unlike the summon getter and the six getters listed above, this one also serves DEFENCE
    /// through UIBattleDefence_Manager.
    /// </summary>
    protected BattleModule_BackButton GetBackButton
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton;

                case BattleType.DEFENCE:
                    return UIBattleDefence_Manager.instance.dicMoudle[BattleModule_Type.BACKBUTTON] as BattleModule_BackButton;
            }
            return null;
        }
    }

    /// <summary>
    /// Also answers DEFENCE; the same BattleModule_ClanCutIn type is returned for every mode, not
    /// only CLAN.
    /// </summary>
    protected BattleModule_ClanCutIn GetCutIn
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.CUTIN] as BattleModule_ClanCutIn;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.CUTIN] as BattleModule_ClanCutIn;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.CUTIN] as BattleModule_ClanCutIn;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.CUTIN] as BattleModule_ClanCutIn;

                case BattleType.DEFENCE:
                    return UIBattleDefence_Manager.instance.dicMoudle[BattleModule_Type.CUTIN] as BattleModule_ClanCutIn;
            }
            return null;
        }
    }

    /// <summary>
    /// The win and lose screens both cover DEFENCE as well.
    /// </summary>
    protected BattleModule_GameOver_WIN GetGameOverWin
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_WIN] as BattleModule_GameOver_WIN;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_WIN] as BattleModule_GameOver_WIN;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_WIN] as BattleModule_GameOver_WIN;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_WIN] as BattleModule_GameOver_WIN;

                case BattleType.DEFENCE:
                    return UIBattleDefence_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_WIN] as BattleModule_GameOver_WIN;
            }
            return null;
        }
    }

    protected BattleModule_GameOver_LOSE GetGameOverLose
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_LOSE] as BattleModule_GameOver_LOSE;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_LOSE] as BattleModule_GameOver_LOSE;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_LOSE] as BattleModule_GameOver_LOSE;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_LOSE] as BattleModule_GameOver_LOSE;

                case BattleType.DEFENCE:
                    return UIBattleDefence_Manager.instance.dicMoudle[BattleModule_Type.GAMEOVER_LOSE] as BattleModule_GameOver_LOSE;
            }
            return null;
        }
    }

    /// <summary>
    /// No DEFENCE case here, so in a defence battle this returns null rather than asking
    /// UIBattleDefence_Manager.
    /// </summary>
    protected BattleModule_Minion GetMinion
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.MINION] as BattleModule_Minion;
            }
            return null;
        }
    }

    protected BattleModule_PassivedInfo GetPassivedInfo
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.PASSIVEDINFO] as BattleModule_PassivedInfo;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.PASSIVEDINFO] as BattleModule_PassivedInfo;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.PASSIVEDINFO] as BattleModule_PassivedInfo;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.PASSIVEDINFO] as BattleModule_PassivedInfo;
            }
            return null;
        }
    }

    protected BattleModule_SkillCancel GetSkillCancel
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.SKILL_CANCEL] as BattleModule_SkillCancel;
            }
            return null;
        }
    }

    /// <summary>
    /// Timer and Pause include DEFENCE, like the back-button, cut-in and game-over getters.
    /// </summary>
    protected BattleModule_Timer GetTimer
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;

                case BattleType.DEFENCE:
                    return UIBattleDefence_Manager.instance.dicMoudle[BattleModule_Type.TIMER] as BattleModule_Timer;
            }
            return null;
        }
    }

    protected BattleModule_Pause GetPause
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.PAUSE] as BattleModule_Pause;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.PAUSE] as BattleModule_Pause;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.PAUSE] as BattleModule_Pause;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.PAUSE] as BattleModule_Pause;

                case BattleType.DEFENCE:
                    return UIBattleDefence_Manager.instance.dicMoudle[BattleModule_Type.PAUSE] as BattleModule_Pause;
            }
            return null;
        }
    }

    /// <summary>
    /// Returns null for DEFENCE, as the other getters without a DEFENCE case do.
    /// </summary>
    protected BattleModule_MoveUnit GetMoveUnit
    {
        get
        {
            switch (this.Battletype)
            {
                case BattleType.PVE:
                case BattleType.PVP:
                case BattleType.REVENGE:
                    return UIBattlePVEP_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT] as BattleModule_MoveUnit;

                case BattleType.CLAN:
                    return UIBattleClan_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT] as BattleModule_MoveUnit;

                case BattleType.RECORD:
                    return UIBattleRecordPlay2_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT] as BattleModule_MoveUnit;

                case BattleType.DAILY:
                    return UIBattleDaily_Manager.instance.dicMoudle[BattleModule_Type.MOVEUNIT] as BattleModule_MoveUnit;
            }
            return null;
        }
    }
}
