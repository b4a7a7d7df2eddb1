/*
 * A grid block that can be selected but not dragged, and that animates its "Root" child instead of
 * its own transform. In the lobby, selecting it shows its name on the HUD, registers it with
 * UILobby and starts a looping color pulse on its sprites. Outside the lobby, only deselection
 * acts. The color pulse tweens the block's own GameObject while the pop tweens rootObj, so
 * cancelling one does not stop the other.
 */
using Global;
using UnityEngine;
using JalroRio;

public class ObjectBlock : ObjectBase
{
    public int blockIdx;

    public GameObject rootObj;
    public tk2dSprite[] sprites;

    protected override void Awake()
    {
        base.Awake();
        canDrag = false;
        canSelect = true;

        // Sprites are collected once here; sprites added later are not recolored.
        sprites = tr.GetComponentsInChildren<tk2dSprite>();

        if (rootObj == null)
        {
            rootObj = tr.FindChild("Root").gameObject;
        }
    }

    public override void OnSelect(bool isSelect)
    {
        if (!canSelect) return;

        if (GameMain.Instance.CurrentScene == GameMain.SCENE.LOBBY)
        {
            UIHUD hud = UIManager.Instance.Get<UIHUD>();
            if (hud != null)
            {
                //이 타운 인덱스가 활성화 되어있는 마을의 일부거나 BaseTown일 경우에만 이름이 보이도록 처리
                if (ObjectManager.Instance.IsEnableExpand(blockIdx))
                    hud.ShowLobbyBlockName(blockIdx, true, !isSelect);
                else
                    hud.ShowLobbyBlockName(blockIdx, isSelect, !isSelect);
            }

            UILobby lobby = UIManager.Instance.Get<UILobby>();
            if (lobby != null)
            {
                // -99 together with null marks that no block is selected.
                if (isSelect == true)
                {
                    lobby.SetSelectBlock(blockIdx, this);
                }
                else
                    lobby.SetSelectBlock(-99, null);
            }

            SetSelectAnim(isSelect);
        }
        else//마을
        {
            // Outside the lobby only deselection does anything: it clears the lobby's selected
            // building.
            if (!isSelect)
            {
                UILobby lobby = UIManager.Instance.Get<UILobby>();
                lobby.SetSelectBuilding(-99, null);
            }
        }

        if (isSelect)
        {
            LeanTween.scale(rootObj, orgScale * 1.2f, 0.2f).setEase(LeanTweenType.easeOutElastic);
            LeanTween.scale(rootObj, orgScale, 0.1f).setEase(LeanTweenType.easeInSine).setDelay(0.1f);

            LeanTween.moveLocalY(rootObj, 0.2f, 0.2f).setEase(LeanTweenType.easeOutElastic);
            LeanTween.moveLocalY(rootObj, 0f, 0.1f).setEase(LeanTweenType.easeInSine).setDelay(0.1f);
        }
        else
        {
            LeanTween.cancel(rootObj);

            Transform tran = rootObj.transform;
            tran.localScale = orgScale;
            Vector3 pos = tran.localPosition;
            pos.Set(pos.x, 0, tran.localPosition.z);
            tran.localPosition = pos;
        }
    }

    /// <summary>
    /// Left empty, so the base class's render-order calls do nothing for blocks.
    /// </summary>
    public override void ComputeRenderQ(bool forceTop = false)
    {
    }

    /// <summary>
    /// Same Manhattan-distance sort key as the base SortLayer, but for any given transform. Its
    /// signature differs, so it does not override the base method.
    /// </summary>
    protected int SortLayer(Transform trTarget)
    {
        Vector2 position = VVector2.GetVec2(trTarget.position.x, trTarget.position.z);
        Vector2 distance = VVector2.GetVec2(GameMain.Instance.basisVector2.x - position.x, GameMain.Instance.basisVector2.y - position.y);

        float angle = Mathf.Atan2(distance.y, distance.x);
        float theta = Vector2.Distance(position, GameMain.Instance.basisVector2);

        float x = Mathf.Abs(theta * Mathf.Cos(angle));
        float z = Mathf.Abs(theta * Mathf.Sin(angle));
        BasisVector2 = VVector2.GetVec2(x, z);

        //Z축 방향에 보정값을 넣어서 랜더링 작업시 우선순위 처리
        int result = Mathf.RoundToInt(x + z);
        
        return result;
    }

    public void SetSelectAnim(bool flag)
    {
        if (flag)
        {
            // Ping-pongs every sprite between white and a 0.4 grey, 0.6s each way, until
            // cancelled.
            LeanTween.value(gameObject, Color.white, new Color(0.4f, 0.4f, 0.4f), 0.6f).setLoopPingPong().setOnUpdate(OnUpdateSelectColor);
        }
        else
        {
            // Cancels every tween on this GameObject and restores white, so no sprite is left on a
            // grey frame.
            LeanTween.cancel(gameObject);
            OnUpdateSelectColor(Color.white);
        }
    }

    void OnUpdateSelectColor(Color color)
    {
        if (sprites != null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                sprites[i].color = color;
            }
        }
    }

    public void ChangeAlpha(float alpha)
    {
        // Stopping the pulse first resets the color to white, so only alpha differs from white
        // afterward.
        SetSelectAnim(false);
        if (sprites != null)
        {
            for (int i = 0; i < sprites.Length; i++)
            {
                Color color = sprites[i].color;
                color.a = alpha;
                sprites[i].color = color;
            }
        }
    }
}
