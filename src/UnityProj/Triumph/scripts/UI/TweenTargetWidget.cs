using UnityEngine;

// 같은선상에 있는 위젯들에 tweenColor 컴포넌트를 재정의하여 사용합니다.

[System.Serializable]
public class TweenTargetWidget : MonoBehaviour
{
    ///<summary>
    /// Group 내에 포함될 위젯
    ///</summary>
    public UIWidget[] widgets;

    ///<summary>
    ///- 사용가능 여부에 따른 상태값
    ///- Normal(기본 사용이 가능한 상태) / Disabled(사용이 불가능한 상태)
    ///</summary>
    public enum State { Normal, Disabled, }
    /// <summary>
    /// isNormal mirrors this state and is what the color logic actually reads.
    /// </summary>
    private State m_state = State.Normal;
    
    ///<summary>
    ///- 위젯의 색을 전환할때 전환되는 시간
    ///- 상태 인덱스에 따른 컬러값으로 전환
    ///</summary>
    public float duration = 0.2f;
    ///<summary>
    ///- 사용 가능한 상태인지를 체크하는 flag
    ///- True : 사용 가능(기본 상태)
    ///- False : 예외 상태
    ///</summary>
    public bool isNormal = true;
    public Color normalColor = Color.white;
    public Color abnormalColor = Color.white;
    public Color disableColor = Color.gray;

    /// <summary>
    /// Applies normalColor directly with no tween, and does not reset m_state.
    /// </summary>
    public void Init()
    {
        isNormal = true;
        // Group의 위젯 컬러
        for (int i = 0; i < widgets.Length; i++)
            widgets[i].color = normalColor;
    }

    ///<summary>
    /// 상태에 따른 Flag 설정
    ///</summary>
    public void SetState(State state, bool immediate = false)
    {
        m_state = state;

        isNormal = (m_state == State.Normal ? true : false);

        UpdateTweenTargetColor(immediate);
    }
    
    ///<summary>
    /// 상태에 따른 위젯 컬러 변경
    ///</summary>
    private void UpdateTweenTargetColor(bool instant)
    {
        // Colors multiply per channel. Normal gives normalColor squared, white by default;
        // Disabled gives abnormalColor times disableColor, gray by default.
        var tweenColor = !isNormal ? abnormalColor : normalColor;

        if (isNormal == true)
        {
            tweenColor *= normalColor;
        }
        else
        {
            tweenColor *= disableColor;
        }

        for (int i = 0; i < widgets.Length; i++)
        {
            UISprite s = widgets[i] as UISprite;
            if (s != null)
            {
                // Only UISprite widgets are grayscaled; other widgets just get the tinted color.
                s.GrayScale(!isNormal);
            }

            var tween = TweenColor.Begin(widgets[i].gameObject, duration, tweenColor);
            // For an immediate change the tween jumps to its target and stops, so no fade is seen.
            if (instant && tween != null)
            {
                tween.value = tween.to;
                tween.enabled = false;
            }
        }
    }
}
