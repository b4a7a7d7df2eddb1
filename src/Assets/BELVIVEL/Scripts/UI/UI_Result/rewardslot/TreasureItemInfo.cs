/*
 * Caches a reward slot's child widgets in Awake and later swaps the slot's icon sprite from shop
 * data. Set_Icon reads the cached icon handle, so Awake has to run first.
 */
using UnityEngine;

public class TreasureItemInfo : MonoBehaviour {
	private UISprite	icon;
	private UILabel		countlabel;
	private NguiAnim	newIconAnim = null;
	private UISprite	newIcon = null;
	private UISliderInfo sliderInfo;
	
	/// <summary>
	/// Children are found by the fixed names "Icon", "Label", "new" and "slider". The new-mark
	/// sprite is taken from the same object as its animation.
	/// </summary>
	void Awake()
	{
		// 핸들 설정
		icon		= transform.FindChild("Icon").GetComponent<UISprite>();
		countlabel	= transform.FindChild("Label").GetComponent<UILabel>();
		newIconAnim = transform.FindChild("new").GetComponent<NguiAnim>();
		newIcon		= newIconAnim.GetComponent<UISprite>();
		sliderInfo	= transform.FindChild("slider").GetComponent<UISliderInfo>();
	}

	// 아이콘 세팅
	public void Set_Icon( UserDataManager.Shop _data, int cnt)
	{
		// Null data leaves whatever icon was already showing.
		if (_data == null) return;
		icon.atlas = AtlasManager.Instance.GetAtlas(_data.ShopData.atlas);
		icon.spriteName = _data.ShopData.sprite_name;
	}

	public void mark_NewRender()
	{

	}

	public void Reset()
	{
	}
}
