/*
 * Shows a floating name plate above an expansion block. InitBlock stores the block index and fills
 * the labels through UpdateData, which reads the block table and asks ObjectManager whether the
 * block can be expanded now. Update keeps the plate's active state matched to the follow target's
 * visibility while ShowBlockName has turned it on.
 */
using UnityEngine;

public class UIHUDLobbyBlock : MonoBehaviour
{
    public GameObject nameGroup;
    public UILabel lblName;
    public UILabel lblLevel;
    public UILabel lblPrice;
    public UIFollowTarget uiFollowTarget;
    /// <summary>
    /// Stays -1 until InitBlock sets it, and UpdateData looks the block up by this value.
    /// </summary>
    public int blockIdx = -1;
    public bool isSelect = false;

    public Transform blockObject { get; set; }

    bool showName = false;

    float timer = 0f;

    #region Basic

    public void Set_Target(Transform _target)
    {
        blockObject = _target;
        uiFollowTarget.target = GlobalFunction.RecursiveFindChildTransform(blockObject, "UI");
    }
    #endregion

    #region Block
    public void InitBlock(int blockIdx)
    {		
        this.blockIdx = blockIdx;
		nameGroup.transform.localPosition = Vector3.zero;

		// Labels are filled before the plate is hidden, so a later ShowBlockName(true, ...)
		// reveals up-to-date text.
		UpdateData();
        nameGroup.SetActive(false);		
    }

	public void UpdateData()
	{
		TableBuildingBlock tableBlock = JalroRio.SingletonBase<TableManager>.Instance.Get<TableBuildingBlock>();
		TableBuildingBlock.Data blockData = tableBlock.GetData(blockIdx);	

		// An expandable block shows its gold price and hides the level label. A locked block shows
		// the building level it needs and hides the price.
		if (JalroRio.SingletonBase<ObjectManager>.Instance.IsEnableExpand(blockIdx))
		{
			lblName.text = string.Format(GlobalFunction.GetString(10000056), blockIdx);
			lblPrice.text = string.Format(GlobalFunction.GetString(10000052), blockData.need_gold);
			lblPrice.gameObject.SetActive(true);
			lblLevel.gameObject.SetActive(false);
		}
		else
		{
			lblName.text = string.Format(GlobalFunction.GetString(10000050), blockIdx);
			lblLevel.text = string.Format(GlobalFunction.GetString(10000051), blockData.need_bldg_level);
			lblLevel.gameObject.SetActive(true);
			lblPrice.gameObject.SetActive(false);
		}
	}
    #endregion

    #region Show Name or Not
    public void ShowBlockName(bool show, bool isAlpha)
    {
        showName = show;

        IsSelectBuilding(isAlpha);

        if (!showName)
        {
            nameGroup.SetActive(false);
        }
    }

    /// <summary>
    /// Uses the same two opacities as the building plate; the alpha setting is half the normal one.
    /// </summary>
    public void IsSelectBuilding(bool isAlpha)
    {
        UISprite bg = nameGroup.transform.FindChild("BG").GetComponent<UISprite>();

        if (isAlpha)
        {
            bg.alpha = 0.3529412f;
        }
        else
        {
            bg.alpha = 0.7058824f;
        }
    }
    #endregion

    void Update()
    {
        bool isVisible = uiFollowTarget.isVisible;

        if (showName)
        {
            if (nameGroup.activeSelf != isVisible)
            {
                nameGroup.SetActive(uiFollowTarget.isVisible);
            }
        }        
    }
}
