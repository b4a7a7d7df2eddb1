/*
 * A lucky box placed on the mini-game grid. Init fixes its footprint and layers the sprites from
 * bottom to top as select, box, shine and star, then caches their animation players. Selecting it
 * disables the collider, so only the first selection opens it, and then runs OpenAnim. OpenAnim
 * draws a star result, passes the full animation length to MiniGameManager.Success and, if that
 * call returns true, plays the select and shake animations, the box animation, and then the opened
 * box with the star. The box then destroys itself, and OnDestroy releases its grid cells. A static
 * counter shared by all boxes keeps the looping shake sound until the last shaking box opens.
 */
using UnityEngine;
using System.Collections;
using JalroRio;
using TweenerStep;

public class MiniGame_LuckyBoxObject : ObjectBuilding
{
    NguiAnimStepBase m_anim;
    public tk2dSprite m_imgBox;
    NguiAnimStepBase m_boxAnim;
    public tk2dSprite m_imgStar;
    NguiAnimStepBase m_starAnim;
    public tk2dSprite m_imgShine;
    public tk2dSprite m_imgSelect;
    NguiAnimStepBase m_selectAnim;
    /// <summary>
    /// Shared by every lucky box, so the sound stops only when no box is still shaking.
    /// </summary>
    static int shakeBoxCount = 0;

    public override void Init(int sizeX, int sizeZ, int posX, int posZ, bool walkable, params object[] args)
    {
        InitBase(sizeX, sizeZ, posX, posZ, walkable);
        SetBoxCollider(sizeX, sizeZ);

        int sorting = SortLayer();

        // With a sorting value of 10, select is 9, box 10, shine 11 and star 12.
        m_imgBox.SortingOrder = sorting;
        m_imgStar.SortingOrder = sorting + 2;
        m_imgShine.SortingOrder = sorting + 1;
        m_imgSelect.SortingOrder = sorting - 1;

        m_imgBox.SetSprite("MiniGame_Box01");

        // The components are looked up only on the first Init, and later calls reuse them.
        if (m_anim == null)
        {
            m_anim = GetComponent<NguiAnimStepBase>();
            m_boxAnim = m_imgBox.GetComponent<NguiAnimStepBase>();
            m_starAnim = m_imgStar.GetComponent<NguiAnimStepBase>();
            m_selectAnim = m_imgSelect.GetComponent<NguiAnimStepBase>();
        }

        m_starAnim.gameObject.SetActive(false);
        m_selectAnim.gameObject.SetActive(false);


    }

    /// <summary>
    /// The override is empty, so the base class's Awake logic does not run for this object.
    /// </summary>
    protected override void Awake()
    {
        /*do nothing*/
    }

    protected override void OnEnable()
    {
        /*do nothing*/
    }



    public override void OnSelect(bool isSelect)
    {
        if (gameObject.GetComponent<Collider>().enabled)
        {
            gameObject.GetComponent<Collider>().enabled = false;
            StopAllCoroutines();
            StartCoroutine(OpenAnim());
        }
    }

    IEnumerator OpenAnim()
    {
        bool isGetStar = MiniGameManager.Instance.ComputeStar();

        // The duration given matches the waits below: main animation, box animation, star
        // animation and 0.5 seconds; for example, 1.0 + 0.8 + 0.6 + 0.5 = 2.9. If Success returns
        // false, nothing plays and the collider stays disabled.
        if (MiniGameManager.Instance.Success(m_anim.PlayTime() + m_boxAnim.PlayTime() + m_starAnim.PlayTime() + 0.5f, isGetStar))
        {
            m_imgStar.SetSprite(isGetStar ? "Mgame_Star" : "Mgame_Star_grey");
            m_imgShine.gameObject.SetActive(isGetStar);
            // Adding 100 to each order lifts the box above other objects during the animation
            // while keeping the four sprites in their order.
            m_imgBox.SortingOrder += 100;
            m_imgStar.SortingOrder += 100;
            m_imgShine.SortingOrder += 100;
            m_imgSelect.SortingOrder += 100;
            m_selectAnim.gameObject.SetActive(true);

            SoundManager.PlaySFX("minigame_chest_shake", true);
            shakeBoxCount++;

            m_anim.PlayForward();
            m_selectAnim.PlayForward();

            yield return YieldInsturctionCache.WaitForSeconds(m_anim.PlayTime());

            m_boxAnim.PlayForward();

            yield return YieldInsturctionCache.WaitForSeconds(m_boxAnim.PlayTime());

            shakeBoxCount--;
            // The looping shake sound stops only when the last shaking box has finished its shake.
            if (shakeBoxCount <= 0)
            {
                SoundManager.StopSFX();
            }
            m_imgBox.SetSprite("MiniGame_Box02");
            m_starAnim.gameObject.SetActive(true);
            m_starAnim.PlayForward();
            SoundManager.PlaySFX("minigame_chest_open");
            if (isGetStar)
            {
                SoundManager.PlaySFX("minigame_success_star");
            }
            else
            {
                SoundManager.PlaySFX("minigame_fail_star");
            }
            // Waits an extra 0.5 seconds after the star animation before the box is destroyed.
            yield return YieldInsturctionCache.WaitForSeconds(m_starAnim.PlayTime() + 0.5f);
            AnimFinish();
        }
    }

    void AnimFinish()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        // Releases the cells this box occupied so the region can be used again.
        CellManager.Instance.RestoreObjectRegion(CellPosX, CellPosZ, CellSizeX, CellSizeZ);
    }
}
