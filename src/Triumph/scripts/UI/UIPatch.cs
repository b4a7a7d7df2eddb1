/*
 * Drives the loading screen's progress gauge and its rotating tip messages. A caller first sets
 * the total with LoadCount or LoadCountPatch, then advances gaugeLoading with OnLoaded or one of
 * the LoadGage coroutines, most of which divide by loadCount. LoadGageShow starts LabelUpdating
 * once, and that cycles eight localized messages every 2 seconds until Deactivate stops it. Update
 * keeps adding frame time to deltatime, which LoadGageShowFake takes as its step size and then
 * resets to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using UI_Intro;

public class UIPatch : UIBase {

    public float fakeLoadingTime = 1f;
    /// <summary>
    /// Divides the per-frame fill rate in LoadGageShowFake, so larger values fill the gauge more
    /// slowly.
    /// </summary>
    public float fakeLoadingCount = 3f;

    public UIProgressBar gaugeLoading;

    bool isFakeShow = false;
    /// <summary>
    /// Denominator for every gauge value below; loaded counts OnLoaded calls since the last reset.
    /// </summary>
    int loadCount;
    int loaded;

    int changeSpriteCount = 0;

    bool isGaugeStart = false;

    List<int> remainSpriteBGIndex = new List<int>();
    
    UILabel loadinglabel;

    UILabel _lblPercent;

    float deltatime;
    
    NguiAnim LabelAnimation;

    private const int kStringCount = 8;
    private int stringcnt = 0;

    System.Collections.IEnumerator coroutine = null;

    public bool IsFakeShow
    {
        get
        {
            return isFakeShow;
        }
    }

	[HideInInspector]
    public UILabel LoadingLabel
    {
        get
        {
            // Looked up lazily by child path and cached, unless the setter has already supplied a
            // label.
            if (loadinglabel == null)
            {
                loadinglabel = this.transform.FindChild("BottomAnchor/GaugeLoading/Label").GetComponent<UILabel>();
            }

            return loadinglabel;
        }
        set
        {
            loadinglabel = value;
        }
    }

	public UILabel lblPercent
    {
        get
        {
            if (_lblPercent == null)
            {
                _lblPercent = this.transform.FindChild("BottomAnchor/GaugeLoading/lblPercent").GetComponent<UILabel>();
            }

            return _lblPercent;
        }
        set
        {
            _lblPercent = value;
        }
    }


    

    void Awake()
    {
        // Found on the same child object that LoadingLabel uses, so MoveIn animates that label.
        LabelAnimation = this.transform.FindChild("BottomAnchor/GaugeLoading/Label").GetComponent<NguiAnim>();
        this.gameObject.AddComponent<PatchdownLoad>();
    }


    /// <summary>
    /// Clears the gauge and the sprite state before base activation, then starts the opening music.
    /// </summary>
    internal override void Activate(params object[] args)
    {
        isFakeShow = true;

        gaugeLoading.value = 0;

        changeSpriteCount = 0;

        remainSpriteBGIndex.Clear();

        base.Activate(args);

        SoundManager.PlayBGM(Global.SOUND_BGM.BGM_OpeningTheme);
    }

    internal override void Deactivate()
    {
        base.Deactivate();

        // Stops the tip cycling that LoadGageShow started.
        if (coroutine != null)
        {
            StopCoroutine(coroutine);
        }
    }

    public void LoadCount(int cnt)
    {
        // Blanks the label and restarts the count; loadCount must be set before any gauge call
        // divides by it.
        LoadingLabel.text = string.Empty;
        loadCount = cnt;
        loaded = 0;
        gaugeLoading.value = 0;
    }

    public void LoadCountPatch(int cnt)
    {
        LoadingLabel.text = GlobalFunction.GetString(10170016);
        // Shows the patch message and animates it in, in place of the blank label that LoadCount
        // sets.
        LabelAnimation.MoveIn();

        loadCount = cnt;
        loaded = 0;
        gaugeLoading.value = 0;
    }

    public void OnLoaded()
    {
        ++loaded;
        // For example, with loadCount 4 the third call sets the gauge to 0.75.
        gaugeLoading.value = (float)loaded / (float)loadCount;
    }

    /// <summary>
    /// Runs until it is stopped: stringcnt moves through 0 to 7 and shows messages 1 to 8, so after
    /// 7 it shows message 8 and wraps back to 0.
    /// </summary>
    IEnumerator LabelUpdating()
    {
        while (true)
        {
            LoadingLabel.text = Get_LoadingMessage((stringcnt + 1));
            LabelAnimation.MoveIn();
            ++stringcnt;
            stringcnt %= kStringCount;
            yield return YieldInsturctionCache.WaitForSeconds(2f);
        }
    }

    public IEnumerator LoadGageShow(int cnt)
    {
        if (coroutine == null)
        {
            coroutine = LabelUpdating();
            StartCoroutine(coroutine);
        }

        // Sets the gauge straight to the ratio, for example 3 of 12 gives 0.25, and finishes in
        // the same step.
        float value = (float)cnt / (float)loadCount;
        isGaugeStart = false;

        {
            gaugeLoading.value = value;
        }
        yield break;
    }

    /// <summary>
    /// Steps the gauge up once per frame until it reaches the target. The step grows each frame
    /// because elapsedTime adds the captured deltatime again: with allowtime 0.5, fakeLoadingCount
    /// 3 and a 1/60 s frame, the first step is about 0.0028 and the second about 0.0056. The last
    /// step can overshoot the target.
    /// </summary>
    public IEnumerator LoadGageShowFake(int cnt)
    {
        float value = (float)cnt / (float)loadCount;

        float elapsedTime = 0.0f;
        float allowtime = deltatime;
        while (gaugeLoading.value < value)
        {
            yield return null;
            
            // 로딩 시간이 지난 시간
            elapsedTime += allowtime;

            gaugeLoading.value += elapsedTime / (float)fakeLoadingCount * Time.deltaTime;
        }

        // Restarts deltatime's accumulation from this point for the next call.
        allowtime = deltatime = 0.0f;
        yield return null;
    }
    
    public IEnumerator LoadGageShowAddedValue(float pct)
	{
		// Adds a fraction of one item's share: with loadCount 5, pct 0.5 adds 0.1.
		gaugeLoading.value += pct*(1f/loadCount);
		yield break;
	}

    public IEnumerator LoadGageShowPatch(float cnt)
    {
        // A float count allows partial progress, so 2.5 of 10 gives 0.25.
        float value = cnt / loadCount;

        gaugeLoading.value = value;

        yield return null;
    }
    
    public void SetProgressLabel()
    {
        // Two decimals, so 0.4567 is shown as "45.67%".
        lblPercent.text = string.Format("{0:0.00}%", gaugeLoading.value * 100.0f);
    }
    
    /// <summary>
    /// Maps 1 to 8 onto the tip strings and returns null for any other index.
    /// </summary>
    string Get_LoadingMessage(int cntIdx)
    {
        switch (cntIdx)
        {
            case 1:
                return GlobalFunction.GetString(13010001);
            case 2:
                return GlobalFunction.GetString(13010002);
            case 3:
                return GlobalFunction.GetString(13010003);
            case 4:
                return GlobalFunction.GetString(13010004);
            case 5:
                return GlobalFunction.GetString(13010005);
            case 6:
                return GlobalFunction.GetString(13010006);
            case 7:
                return GlobalFunction.GetString(13010007);
            case 8:
                return GlobalFunction.GetString(13010008);
            default:
                return null;
        }
    }

    void Update()
    {
        deltatime += Time.deltaTime;
    }

    void OnDestroy()
    {
        LabelAnimation = null;
        gaugeLoading = null;

        remainSpriteBGIndex.Clear();
        remainSpriteBGIndex = null;

        loadinglabel = null;
    }
}
