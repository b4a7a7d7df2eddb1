/*
 * Shows one StatData row. Awake finds the icon and two labels by child path, and OnUpdate sets the
 * sprite, the localized name and the value with thousands separators, so 12000 shows as 12,000.
 */
using UnityEngine;

public class UIConstruct_InfoStatItem : MonoBehaviour
{
	 public UISprite iconSprite;
	 public UILabel nameLabel;
	 public UILabel valueLabel;

	void Awake()
	{
		Transform currentTransform = transform;

		iconSprite = currentTransform.FindChild("IconSprite").GetComponent<UISprite>();
		nameLabel = currentTransform.FindChild("NameLabel").GetComponent<UILabel>();
		valueLabel = currentTransform.FindChild("ValueLabel").GetComponent<UILabel>();
	}

	public void OnUpdate(UIConstruct_Info.StatData data)
	{
		iconSprite.spriteName = data.spriteName;
		nameLabel.text = GlobalFunction.GetString(data.nameIdx);
		valueLabel.text = data.value.ToString("#,##0");
	}
}
