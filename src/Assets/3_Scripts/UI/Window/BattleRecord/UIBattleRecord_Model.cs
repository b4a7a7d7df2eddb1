/*
 * Loads the player's PvP attack log and defence log from the server, and starts revenge searches
 * and battle replays from those records. RequestRecord_AttackDefence begins a chain. The
 * attack-log response fills recordAttaks and then always sends the defence-log request. The
 * defence-log response fills recordDefences, replaces the controller's pending event with REFRESH
 * and fades in the loading screen if it is active. SetController must run before any request,
 * because every response handler goes through Controller. RevengeCount is static, so the value
 * stored by RequestSearch is shared by all instances.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using LitJson;

using JalroRio;

using UIBattleSlot_Module;

//원정대 활약내역과 방어기록을 서버에 요청하는 모델
public class UIBattleRecord_Model : MonoBehaviour, IModel
{
	/// <summary>
	/// Supplies the viewer and the event queue. It is null until SetController runs, and each
	/// response handler needs it.
	/// </summary>
	IController m_controller;
	protected IController Controller {
		get { return m_controller; }
	}

	public void SetController(IController controller)
	{
		m_controller = controller;
	}

	UIBattleRecord_UI UI{
		get { return (UIBattleRecord_UI)Controller.Viewer(); }
	}

	//원수갚기 카운트
	public static int RevengeCount;

	/// <summary>
	/// Each array has one slot per log_battle entry from the last successful response. A slot stays
	/// null when its entry threw during parsing. A failed request leaves the previous array in
	/// place.
	/// </summary>
	public RECORD_ATTACK[] recordAttaks;
	public RECORD_DEFENCE[] recordDefences;

	/// <summary>
	/// Releases every non-null record and nulls each slot. The arrays keep their length, so readers
	/// must still check each slot for null.
	/// </summary>
	public void Release()
	{
		if (recordAttaks != null) {
			for (int i = 0; i < recordAttaks.Length; i++) {
				if (recordAttaks [i] != null) recordAttaks [i].OnRelease ();
				recordAttaks [i] = null;
			}
		}
		if (recordDefences != null) {
			for (int i = 0; i < recordDefences.Length; i++) {
				if (recordDefences [i] != null) recordDefences [i].OnRelease ();
				recordDefences [i] = null;
			}
		}
	}

	/// <summary>
	/// Only the attack request is sent here. The defence request follows from its response, so
	/// REFRESH is raised only after both calls have answered.
	/// </summary>
	public void RequestRecord_AttackDefence()
	{
		RequestRecordAttack();
	}

    void RequestRecordAttack()
    {
		Dictionary<string, object> dataPacket = new Dictionary<string, object>();
		dataPacket.Add("u_idx", JalroRio.GlobalBase <UserDataManager>.Instance.User_IDX);
        dataPacket.Add("user_token", JalroRio.GlobalBase <UserDataManager>.Instance.users.User_Token);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/pvp/log/attack", dataPacket, new RequestHandler.OnResponse(OnResponseRecordAttack));
    }

    void OnResponseRecordAttack(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode)) {

            // Example: if log_battle has 3 entries and the second throws, the array becomes
            // [record, null, record] and "[ERROR] 1" is logged.
            int count = jsonData["log_battle"].Count;
            try {
                recordAttaks = null;
                recordAttaks = new RECORD_ATTACK[count];

                for (int i = 0; i < count; i++) {
                    try {
                        recordAttaks[i] = new RECORD_ATTACK(jsonData["log_battle"][i]);
                    } catch {
                        Debug.LogErrorFormat("[ERROR] {0}", i);
                    }
                }
            } catch (System.Exception e) {
                Debug.LogErrorFormat("RecordDefence 예외 발생 || IDX : {0}\n{1}", JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX, e.Message);
            }
        }

        // Runs whether or not the attack request succeeded, so the chain always reaches the
        // REFRESH event.
        RequestRecordDefence();
    }

    void RequestRecordDefence()
    {
		Dictionary<string, object> dataPacket = new Dictionary<string, object>();
		dataPacket.Add("u_idx", JalroRio.GlobalBase <UserDataManager>.Instance.User_IDX);
        dataPacket.Add("user_token", JalroRio.GlobalBase <UserDataManager>.Instance.users.User_Token);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/pvp/log/defence", dataPacket, new RequestHandler.OnResponse(OnResponseRecordDefence));
    }

    void OnResponseRecordDefence(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode)) {

            int count = jsonData["log_battle"].Count;
            try {
                recordDefences = null;
                recordDefences = new RECORD_DEFENCE[count];

                for (int i = 0; i < count; i++) {
                    try {
                        recordDefences[i] = new RECORD_DEFENCE(jsonData["log_battle"][i]);
                    } catch {
                        Debug.LogErrorFormat("[ERROR] {0}", i);
                    }
                }
            } catch (System.Exception e) {
                Debug.LogErrorFormat("RecordDefence 예외 발생 || IDX : {0}\n{1}", JalroRio.GlobalBase<UserDataManager>.Instance.User_IDX, e.Message);
            }
        }

        // The pending event is cleared before REFRESH is queued with true. The loading screen is
        // faded only when it is present and active.
        Controller.RemoveEvent();
        Controller.AddEvent(new EventData((int)UIBattleRecord_UI.EVENT_TYPE.REFRESH, true));

        UILoading loading = JalroRio.SingletonBase<UIManager>.Instance.Get<UILoading>();
        if (loading != null && loading.IsActivate) loading.FadeIn();
    }

    //원수 갚기
    public void RequestSearch(uint revengeToken, string targetIdx, int revenge_cnt)
    {
		// Stores the revenge count statically, replaces the battle target with the target id and
		// the revenge token, and sets the same token on the user before BattleManager sends the
		// search.
		RevengeCount = revenge_cnt;
		JalroRio.GlobalBase<UserDataManager>.Instance.target = null;
		JalroRio.GlobalBase<UserDataManager>.Instance.target = new UserDataManager.Target(targetIdx, (int)revengeToken);

		JalroRio.GlobalBase<UserDataManager>.Instance.users.Set_Token((int)revengeToken);

		JalroRio.GlobalBase<BattleManager>.Instance.Request_RevengeSearch(OnRespnseRevengeSearch);
    }

    void OnRespnseRevengeSearch(JsonData jsonData, int errorCode)
    {
        // On failure the pending event is cleared so the window is not left waiting. A success
        // needs no work here.
        if (!GlobalFunction.IsSuccess(jsonData, errorCode, false)) {
            Controller.RemoveEvent();
            return;
        }
    }

    //전투 보기
    public void RequestReplay(string record_idx)
    {
        // An empty replay id clears the pending event and sends no request.
        if (string.IsNullOrEmpty(record_idx)) {
            Controller.RemoveEvent();
            return;
        }

		Dictionary<string, object> dataPacket = GlobalFunction.GetBasePackget();
        dataPacket.Add("replay_idx", record_idx);

        JalroRio.SingletonBase<RequestHandler>.Instance.Request("/pvp/replay", dataPacket, new RequestHandler.OnResponse(OnResponseRequestReplay));
    }

    void OnResponseRequestReplay(JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode)) {
            // A successful response without record_data returns without loading anything or
            // changing scene.
            if (!jsonData.Keys.Contains("record_data")) return;
            CommanderManager.instance.recordManager.LoadRecord(jsonData["record_data"]);
			JalroRio.GlobalBase<GameMain>.Instance.ChangeScene(GameMain.SCENE.RECORD_PLAY);
        }
    }

    /// <summary>
    /// Turns a duration in seconds into one localized phrase that uses only its largest unit.
    /// Example: 90000 seconds is 1 day 1 hour, so it gives format 10100017 with 1. A duration of 0
    /// or a negative value fails every branch and returns 10100014.
    /// </summary>
    public static string SetLastLoginTime(int timer)
    {
        System.TimeSpan PlayTime = new System.TimeSpan(0, 0, timer);
        string text = string.Empty;

        // Checks run from the largest unit down. Ten days or more use a separate string, 10100018.
        if (PlayTime.Days >= 10)
        {
            text = string.Format(GlobalFunction.GetString(10100018), PlayTime.Days);
        }
        else if (PlayTime.Days > 0)
        {
            text = string.Format(GlobalFunction.GetString(10100017), PlayTime.Days);
        }
        else if (PlayTime.Hours > 0)
        {
            text = string.Format(GlobalFunction.GetString(10100016), PlayTime.Hours);
        }
        else if(PlayTime.Minutes > 0)
        {
            text = string.Format(GlobalFunction.GetString(10100015), PlayTime.Minutes);
        }
        else if(PlayTime.Seconds > 0)
        {
            // Under one minute, the minutes string is shown with 1. Example: 30 seconds shows as 1
            // minute.
            text = string.Format(GlobalFunction.GetString(10100015), 1);
        }
        else
        {
            text = GlobalFunction.GetString(10100014);
        }
        return text;
    }
}
