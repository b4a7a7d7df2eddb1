/*
 * Drives a health bar whose main gauge jumps straight to the new ratio while a yellow gauge trails
 * behind it. UpdateHp compares the new ratio with the main gauge's current fill. A rise goes
 * through Heal, which sets both gauges at once. A drop starts the Play coroutine, which lets the
 * yellow gauge catch up over time and then shows the bar only while health is between empty and
 * full. Unit bars are also recolored by ratio.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIHUDHp : MonoBehaviour
{
    public enum HPTYPE
    {
        BUILD,
        UNIT,
        AVATAR,
    }
    public HPTYPE hpType;
    public UISprite bgSprite;
    public UISprite gaugeSprite;
    public UISprite GaugeSpriteYellow;
    GameObject go;
    Animation hpAnim = null;
    float anitime = 0.7f;    
    void Awake()
    {
        go = gameObject;
        hpAnim = GetComponent<Animation>();
    }
    /// <summary>
    /// Rises are shown instantly: both gauges get the same fill, so no trail is drawn. For units, a
    /// ratio of exactly 0.6 matches none of the branches and keeps the current color.
    /// </summary>
    void Heal(int curHp, int maxHp, bool playAnim)
    {
        float amount = (float)curHp / (float)maxHp;
        gaugeSprite.fillAmount = amount;

        if (hpType == HPTYPE.UNIT)
        {
            if (amount < 0.6f && amount >= 0.3f)
            {
                gaugeSprite.color = CColor.orange;
            }
            else if(amount<0.3f)
            {
                gaugeSprite.color = CColor.red;
            }
            else if (amount > 0.6f)
            {
                gaugeSprite.color = CColor.green;
            }
        }

        StopCoroutine("Play");  
        GaugeSpriteYellow.fillAmount = amount;
    }
    IEnumerator Play(int curHp, int maxHp, bool playAnim)
    {
        float amount = (float)curHp / (float)maxHp;
        gaugeSprite.fillAmount = amount;

        // Taken from the ratio at the start. For example, 1/1 gives 1 and 0/5 gives 0, so in both
        // cases the bar is hidden once the trail finishes.
        bool isActive = amount > 0f && amount < 1f ? true : false;

        if (playAnim)
        {
            yield return YieldInsturctionCache.WaitForSeconds(0.05f);
            
            float followtime = 0;
            // Each frame the yellow fill moves toward the main fill by Lerp, using the growing
            // elapsed time as the factor and starting from its own latest value. It therefore
            // closes most of the gap well before the 0.7 s window ends.
            while (anitime > followtime)
            {
                float nowAmount = GaugeSpriteYellow.fillAmount;
                amount = gaugeSprite.fillAmount;

                followtime += Time.deltaTime;

                float value = Mathf.Lerp(nowAmount, amount, followtime);
                GaugeSpriteYellow.fillAmount = value;

                yield return null;
            }
        }

        // Snaps the trail onto the target, because the loop's last factor stays below 1.
        GaugeSpriteYellow.fillAmount = amount;

        if (go != null)
        {
            if (hpType == HPTYPE.UNIT)
            {
                if (amount < 0.6f && amount >= 0.3f)
                {
                    gaugeSprite.color = CColor.orange;
                }
                else if (amount < 0.3f)
                {
                    gaugeSprite.color = CColor.red;
                }
            }

            go.SetActive(isActive);
        }

        yield break;
    }
    public void UpdateHp(int curHp, int maxHp, bool playAnim)
    {
        if (hpType == HPTYPE.AVATAR && hpAnim != null)
        {
            hpAnim.Play();
        }

        // If maxHp is 0, the float division yields infinity or NaN instead of throwing.
        float _amount = (float)curHp / maxHp;

        float amount = _amount;

        if (amount > gaugeSprite.fillAmount)
        {
            Heal(curHp, maxHp, playAnim);
        }
        else
        {
            StartCoroutine(Play(curHp, maxHp, playAnim));
        }
    }
}
