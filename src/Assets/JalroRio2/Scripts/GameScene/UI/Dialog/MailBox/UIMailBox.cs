/*
 * Runs the mailbox dialog. It shows the pending gift list, sends single or bulk receive requests
 * through GiftManager, and then shows what was received. Activation resets the dialog to the mail
 * list and force-loads page 1. After that, the mail list asks for further pages through the
 * delegate wired in Init. Receive responses are split into ordinary gifts, which are applied to
 * user data and shown in receiveList, and minion boxes, which open UIMinionRecruit. Each list
 * response refreshes the mail list from GiftManager.MailIdxData.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

using JalroRio;
using MailBox;

public class UIMailBox : UIBase
{
    #region MemberFunctions
    /// <summary>
    /// 페이지당 메일 카운트.
    /// </summary>
    public const int kMailCountPerPage = 15;
    /// <summary>
    /// 우편 리스트
    /// </summary>
    public UIMailBoxList_Mail mailList;
    /// <summary>
    /// 수령 리스트(개별 수령 후 나올 리스트)
    /// </summary>
    public UIMailBoxList_Receive receiveList;

    /// <summary>
    /// Looked up once in Init; its null state is also the guard that keeps Init's setup from
    /// running twice.
    /// </summary>
    private UIButton btnReceiveAll;
    /// <summary>
    /// 초기화
    /// </summary>
    protected override void Init()
    {
        if (btnReceiveAll == null)
        {
            base.Init();
            btnReceiveAll = transform.FindChild("Anim/Content/Top/BtnReceiveAll").gameObject.GetComponent<UIButton>();

            // Converting the method group to the list's Action<int> picks the one-argument
            // overload, so page requests from scrolling are never forced.
            mailList.RequestGiftList = RequestGiftList;
        }
    }
    /// <summary>
    /// 활성
    /// </summary>
    /// <param name="args"></param>
    internal override void Activate(params object[] args)
    {
        base.Activate(args);

        // The receive list is closed and the mail list opened, so the dialog always starts on the
        // mail list.
        receiveList.Close(false);
        mailList.Open(true);

        // Forced request for page 1; OnResponseGiftList then fills the list.
        RequestGiftList(1, true);

        PlayAnim(true, true);
    }
    /// <summary>
    /// 비활성
    /// </summary>
    internal override void Deactivate()
    {
        base.Deactivate();

        // Each list is closed and released here; Activate reopens the mail list and fetches page 1
        // again.
        if (mailList != null)
        {
            mailList.Close(true);
            mailList.Release();
        }
        if (receiveList != null)
        {
            receiveList.Close(true);
            receiveList.Release();
        }

        GuideManager.Instance.EndCheck();
    }
    /// <summary>
    /// 개별 수령 시 처리
    /// </summary>
    /// <param name="gift_Index"> 선물 인덱스 </param>
    public void OnClickReceive(int gift_Index)
    {
        // The slot that calls this removes its row before the response arrives;
        // OnResponseGiftReceive acts only on success with an item payload.
        GiftManager.Instance.RequestGiftReceive(gift_Index, OnResponseGiftReceive);
    }
    /// <summary>
    /// 수령 올 클릭 시 처리
    /// </summary>
    public void OnClickReceiveAll()
    {
        //전체 수령 요청
        GiftManager.Instance.RequestGiftReceiveAll(OnResponseGiftReceiveAll);
    }
    /// <summary>
    /// 닫을 경우
    /// </summary>
    public override void OnClickBack()
    {
        // Money and wing displays are refreshed on any back press, whether it leaves the receive
        // list or closes the dialog.
        UIUserResouce_Manager.instance.UpdateMoney();
        UIUserResouce_Manager.instance.UpdateWing();

        // From the receive list, back returns to the mail list instead of closing. Page 1 is
        // requested again, unforced and with no callback, and the receive list closes itself.
        if (receiveList.IsActive)
        {
            GiftManager.Instance.RequestGiftList(1, false);

            receiveList.OnClickBack();
        }
        else
        {
            if (isDisableBackButton == true)
                return;

            // Set before closing, so repeated back presses cannot call Close twice.
            isDisableBackButton = true;

            this.Close<UIMailBox>();
        }
    }
    #endregion
    #region Scene
    /// <summary>
    /// 우편 리스트 갱신
    /// </summary>
    void UpdateMailBox()
    {
        // Refresh also clears the mail list's wait flag, so dragging near the bottom can request
        // the next page again.
        mailList.SetData(GiftManager.Instance.MailIdxData);
        mailList.Refresh();
        UIManager.Instance.Get<UILobby>().UpdateNewMark();

        // Receive-all is disabled when the list is empty and enabled otherwise.
        if (mailList.GetItemCount() < 1)
            UITool.SetButtonEnable(btnReceiveAll, false, true);
        else UITool.SetButtonEnable(btnReceiveAll, true, true);
    }
    /// <summary>
    /// 우편 리스트 요청
    /// </summary>
    /// <param name="page"></param>
    void RequestGiftList(int page = 1)
    {
        RequestGiftList(page, false);
    }
    /// <summary>
    /// 우편 수령 목록 요청
    /// </summary>
    /// <param name="page"></param>
    /// <param name="force"></param>
    void RequestGiftList(int page, bool force)
    {
        GiftManager.Instance.RequestGiftList(page, force, OnResponseGiftList);
    }
    #endregion
    #region Scene
    /// <summary>
    /// 수령 응답 ( 개별 )
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="errorCode"></param>
    void OnResponseGiftReceive(LitJson.JsonData jsonData, int errorCode)
    {
        // Requires both a success result and an item key; otherwise nothing is shown.
        if (GlobalFunction.IsSuccess(jsonData, errorCode) &&
            jsonData.Keys.Contains("item"))
        {
            OnGiftReceive(jsonData["item"]);
        }
    }
    /// <summary>
    /// 수령 목록 응답
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="errorCode"></param>
    void OnResponseGiftReceiveAll(LitJson.JsonData jsonData, int errorCode)
    {
        if (GlobalFunction.IsSuccess(jsonData, errorCode))
        {
            if (jsonData.Keys.Contains("item"))
                OnGiftReceive(jsonData["item"]);
            // After a bulk receive, if GiftManager still counts gifts, page 1 is force-reloaded.
            if (GiftManager.Instance.GiftCount > 0)
                RequestGiftList(1, true);
        }
    }
    /// <summary>
    /// 수령 ( 공통 )
    /// </summary>
    void OnGiftReceive(JsonData jsonItem)
    {
        // A null item payload is ignored.
        if (jsonItem == null)
            return;

        // There are two result lists: one for ordinary gifts and one for minion-box items. The
        // payload may be a single gift object or an array, and both shapes go through ReadData.
        List<GiftManager.GiftData> listGiftReceive = new List<GiftManager.GiftData>();
        List<ItemData> boxList = new List<ItemData>();
        //요청한 수령 데이터들이 정상적으로 적용되었을경우
        if (jsonItem.IsArray)
        {
            for (int i = 0; i < jsonItem.Count; i++)
                ReadData(jsonItem[i], ref listGiftReceive, ref boxList);
        }
        else ReadData(jsonItem, ref listGiftReceive, ref boxList);

        // When nothing was parsed, system message 10140003 is shown and the mailbox is left as it
        // is.
        if (listGiftReceive.Count <= 0 && boxList.Count <= 0)
            UISystemMessage.ShowText(10140003);
        else
        {
            // Only ordinary gifts are applied to user data here; minion boxes are handed to
            // UIMinionRecruit instead.
            for (int i = 0; i < listGiftReceive.Count; i++)
                GlobalFunction.UpdateUserDataForReward(listGiftReceive[i].ItemData);

            // Runs after ReadData has removed the received gifts from GiftManager, so the list is
            // rebuilt from the remaining data.
            UpdateMailBox();

            if (listGiftReceive.Count > 0)
            {
                receiveList.SetData(listGiftReceive);
                receiveList.Open(true);
            }

            if (boxList.Count > 0)
                UIManager.Instance.Activate<UIMinionRecruit>(boxList, true);
        }
    }
    /// <summary>
    /// 수령 데이터 읽기
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="listReceive"></param>
    /// <param name="boxData"></param>
    void ReadData(JsonData jsonData, ref List<GiftManager.GiftData> listReceive, ref List<ItemData> boxData)
    {
        // The ref lists are created if a caller passes null; OnGiftReceive always passes new
        // lists.
        if (listReceive == null)
            listReceive = new List<GiftManager.GiftData>();

        if (boxData == null)
            boxData = new List<ItemData>();

        GiftManager.GiftData giftData = new GiftManager.GiftData(jsonData);
        if (giftData == null) return;
        // The local copy, looked up by the parsed gift's idx, decides the category. Gifts not held
        // locally go straight to the receive list. Known gifts are sorted by whether the local
        // item is a minion box and are then removed from GiftManager.
        GiftManager.GiftData curGiftData = GiftManager.Instance.GetData(giftData.idx);
        if (curGiftData == null)
            listReceive.Add(giftData);
        else
        {
            // The category is read from the local copy, but the item added is the one parsed from
            // the response.
            if (curGiftData.ItemData.IsMinionBox)
                boxData.Add(giftData.ItemData);
            else listReceive.Add(giftData);
            GiftManager.Instance.RemoveData(curGiftData.idx);
        }
    }
    /// <summary>
    /// 우편 수령 목록 응답
    /// </summary>
    /// <param name="jsonData"></param>
    /// <param name="errorCode"></param>
    void OnResponseGiftList(LitJson.JsonData jsonData, int errorCode)
    {
        // Only the raw error code is checked; a zero code refreshes from GiftManager's current
        // data.
        if (errorCode == 0)
            UpdateMailBox();
    }
    #endregion
}
