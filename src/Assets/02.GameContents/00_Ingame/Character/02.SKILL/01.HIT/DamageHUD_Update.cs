/*
 * Drives one pooled damage label: Set_Message writes the text and color and starts the animation,
 * and AnimationFunction_Disable hides the object so DamageHUD can reuse it.
 */
using UnityEngine;

public class DamageHUD_Update : MonoBehaviour {
	private tk2dTextMesh textMesh;
	private MeshRenderer render;
	private Color customColor;
	private Animation textAnimation;

	private float alpha = 1.0f;

	void Awake()
  {
    
    // Expects a child named BattleHUD that holds the renderer, the animation and the text mesh.
    render = transform.FindChild("BattleHUD").GetComponent<MeshRenderer>();
    textAnimation = transform.FindChild("BattleHUD").GetComponent<Animation>();
    textMesh = transform.FindChild("BattleHUD").GetComponent<tk2dTextMesh>();
    render.materials[0].SetColor("_Color", Color.green);
	}

	private Color setAlpha(float _alpha)
  {
    Color color = customColor;
    color.a = _alpha;
    return color;
	}

  public void Set_Message(Color _color, string Message)
  {
    textMesh.text = Message;
    render.materials[0].SetColor("_Color", _color);
    textAnimation.Play();
  }


	public void AnimationFunction_Disable()
  {
		this.gameObject.SetActive(false);
	}

}
