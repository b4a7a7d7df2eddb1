/*
 * One percentage badge in the random-fusion result row: it writes a formatted value into its
 * Active child and slides that child in or out with an NGUI animation. Open resets it to hidden,
 * and SetValue either runs the show or hide coroutine or, when the object is inactive, falls back
 * to the same hidden reset. Child lookups happen lazily on the first call to either method.
 */
using UnityEngine;
using System.Collections;

using JalroRio;

namespace UIArmy.RandomFusion
{
    public class UIArmy_UnitComposeRandom_ResultPercent : MonoBehaviour
    {
        GameObject m_objActive;
        GameObject m_objDeactive;
        NguiAnim m_anim;
        UILabel m_lblValue;

        /// <summary>
        /// Set on the first Init so the child lookups happen only once.
        /// </summary>
        bool m_isInit;
        private void Init()
        {
            if (m_isInit.Equals(false))
            {
                m_isInit = true;

                m_objActive = UITool.FindGameObject(this, "Active");
                m_objDeactive = UITool.FindGameObject(this, "Deactive");
                m_anim = UITool.FindComponent<NguiAnim>(m_objActive);
                m_lblValue = UITool.FindComponent<UILabel>(m_objActive, "lblValue");
            }
        }

        public void Open()
        {
            Init();

            if (m_anim != null) 
            {
                // Snaps the animation to its start before reversing it, so it settles in the
                // hidden state.
                m_anim.PlayForwardFirstFrame();
                m_anim.PlayReverse();
            }
            if (m_objActive != null) { m_objActive.SetActive(false); }
        }

        public void SetValue(float value)
        {
            Init();

            // Coroutines can only start on an active object, hence the branch.
            if (gameObject.activeInHierarchy)
            {
                // Stopping earlier runs keeps a pending hide from switching the child off after a
                // newer non-zero value has shown it.
                StopAllCoroutines();
                StartCoroutine(StartCoroutine_Activate(value));
            }
            else
            {
                if (m_anim != null) 
                {
                    m_anim.PlayForwardFirstFrame();
                    m_anim.PlayReverse();
                }
                if (m_objActive != null) { m_objActive.SetActive(false); }
                
            }
        }

        IEnumerator StartCoroutine_Activate(float value)
        {
            m_lblValue.text = string.Format(GlobalFunction.GetString(10080022), value.ToString("0.#"));

            // Zero hides the badge: the reverse animation plays and the child is switched off
            // after the move-out time. Any other value shows the child and plays forward only if
            // it is not already shown.
            if (value == 0)
            {
                if (m_objActive.activeSelf)
                {
                    if (m_anim.isState) { m_anim.PlayReverse(); }
                    yield return YieldInsturctionCache.WaitForSeconds(m_anim.MoveOutTime());
                    m_objActive.SetActive(false);
                }
            }
            else
            {
                m_objActive.SetActive(true);
                if (m_anim.isState.Equals(false)) { m_anim.PlayForward(); }
            }
        }


    }
}
