/*
 * Plays a two-piece battle-start banner: the BATTLE piece slides in from the left and the START
 * piece from the right, they meet near the center, and then both slide off. OnEnable caches the
 * four child objects and parks the pieces off-screen. Play resets the pieces and starts the
 * Animation component. Open drives the LeanTween motion, turns on the A light partway through and
 * calls Closed when the slide-in ends.
 */
using UnityEngine;

public class BattleStart : MonoBehaviour
{
    private Animation anim = null;
    private GameObject _battleObj = null;
    private GameObject _startObj = null;
    private GameObject _effect_TypeA = null;
    private GameObject _effect_TypeB = null;

    /// <summary>
    /// Off-screen start points: the battle piece waits at x = -1200 and the start piece at x =
    /// 1200. The center targets -70 and 70 leave a 140-unit gap between them.
    /// </summary>
    private const float oriposBattle_x = -1200.0f;
    private const float oriposBattle_y = 40.0f;
    private const float oriposStart_x = 1200.0f;
    private const float oriposStart_y = -22.0f;
    private const float centerposBattle_x = -70.0f;
    private const float centerposStart_x = 70.0f;
    private Vector3 widelightA = VVector3.GetVec3(0.0f, 17.0f, 0.0f);
    private Vector3 widelightB = VVector3.GetVec3(0.0f, 15.0f, 0.0f);

    private float inTime = 0.6f;
    private float fitTime = 0.45f;

    void Start()
    {
        anim = GetComponent<Animation>();
    }
    /// <summary>
    /// Finds each child only while its cache is null, so after OnRelease the next enable looks them
    /// up again. It then resets positions and hides both lights so each showing starts from the
    /// same state.
    /// </summary>
    void OnEnable()
    {
        if(_battleObj == null)
        {
            _battleObj = transform.FindChild("FX_UI_BS_BATTLE").gameObject;
        }
        if(_startObj == null)
        {
            _startObj = transform.FindChild("FX_UI_BS_START").gameObject;
        }
        if(_effect_TypeA == null)
        {
            _effect_TypeA = transform.FindChild("FX_UI_BS_widelight_A").gameObject;
        }
        if(_effect_TypeB == null)
        {
            _effect_TypeB = transform.FindChild("FX_UI_BS_widelight_B").gameObject;
        }
    
        if(_battleObj != null)
        {
            _battleObj.transform.localPosition = VVector3.GetVec3(oriposBattle_x, oriposBattle_y, 0);
        }
        if(_startObj != null)
        {
            _startObj.transform.localPosition = VVector3.GetVec3(oriposStart_x, oriposStart_y, 0);
        }
        if(_effect_TypeA != null)
        {
            _effect_TypeA.transform.localPosition = widelightA;
            _effect_TypeA.SetActive(false);
        }
        if(_effect_TypeB != null)
        {
            _effect_TypeB.transform.localPosition = widelightB;
            _effect_TypeB.SetActive(false);
        }
    }
    /// <summary>
    /// Both pieces reach the center after inTime (0.6 s) with easeOutQuint. The A light comes on at
    /// 0.6 - 0.45 = 0.15 s, and when the start piece arrives, Closed begins the exit. Y stays at 40
    /// and -22 because only X is tweened.
    /// </summary>
    private void Open()
    {
        LeanTween.init();
       
        if(_effect_TypeA!=null)
        {
            _effect_TypeA.SetActive(false);
        }
        if(_effect_TypeB != null)
        {
            _effect_TypeB.SetActive(false);
        }

        LeanTween.moveLocalX(_battleObj, centerposBattle_x, inTime).setEase(LeanTweenType.easeOutQuint);
        LeanTween.moveLocalX(_startObj, centerposStart_x, inTime).setEase(LeanTweenType.easeOutQuint).setOnComplete( () => {
            Closed();
        });
        LeanTween.delayedCall( inTime - fitTime, () => {
            Cross();
        });
       
    }

    public void Cross()
    {
        if (_effect_TypeA != null)
        {
            _effect_TypeA.SetActive(true);
        }
    }

    /// <summary>
    /// Each piece leaves toward the side the other came from: battle goes to +1200 and start to
    /// -1200, over another 0.6 s with easeInQuint.
    /// </summary>
    private void Closed()
    {
        LeanTween.moveLocalX(_battleObj, oriposStart_x, inTime).setEase(LeanTweenType.easeInQuint);
        LeanTween.moveLocalX(_startObj, oriposBattle_x, inTime).setEase(LeanTweenType.easeInQuint);
       
    }
    private void OutObject()
    {
        if(_effect_TypeB != null)
        {
            _effect_TypeB.SetActive(true);
        }
    }

    /// <summary>
    /// anim is set in Start, which Unity runs after the first OnEnable, so a Play before Start only
    /// resets positions and plays no animation.
    /// </summary>
    public void Play()
    {
        if (_battleObj != null)
        {
            _battleObj.transform.localPosition = VVector3.GetVec3(oriposBattle_x, oriposBattle_y, 0);
        }
        if (_startObj != null)
        {
            _startObj.transform.localPosition = VVector3.GetVec3(oriposStart_x, oriposStart_y, 0);
        }

        if (anim != null)
        {
            anim.Play();
        }
    }

    public void OnRelease()
    {
        _battleObj = null;
        _startObj = null;
        _effect_TypeA = null;
        _effect_TypeB = null;
    }


}
