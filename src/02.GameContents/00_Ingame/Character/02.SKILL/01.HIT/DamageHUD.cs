/*
 * Keeps a fixed pool of floating number labels for damage and healing, built once in Start and
 * reused by activating an inactive one per call. Callers reach it through the static instance;
 * call_HUDLabel picks a color from the type and amount, places the label at the target and passes
 * the text to DamageHUD_Update. When every label is active, the call shows nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;


public class DamageHUD : MonoBehaviour {
	public static DamageHUD instance;

  public enum HUDTYPE
  {
    AVATAR_SUFFER,   //주인공이 데미지 입을때
    ENEMY_SUFFER,   //적이 데이지 입을때
    HEAL
  }

	private List<DamageHUD_Update> hudList;
	/// <summary>
	/// Pool size: no labels are added later, so at most this many numbers can show at once.
	/// </summary>
	private byte labelCnt = 26;

	void Awake(){
		instance = this;
		hudList = new List<DamageHUD_Update>();

	}

	void Start(){
		create_HUD();
	}


  private void create_HUD()
  {
    var temp = Resources.Load("UI/DamageHUD") as GameObject;
    for (int i = 0; i < labelCnt; i++)
    {
      GameObject _obj = NGUITools.AddChild(gameObject, temp);
      // Labels are moved under the effect manager, so that manager must exist before Start runs.
      _obj.transform.parent = EffectManager.Instance.transform;
      _obj.transform.localScale = Vector3.one;
      _obj.transform.rotation = Quaternion.identity;
      _obj.transform.name = "HUD Label";
      _obj.gameObject.SetActive(false);
      hudList.Add(_obj.GetComponent<DamageHUD_Update>());
    }

    temp = null;
    Resources.UnloadUnusedAssets();
  }


  private DamageHUD_Update get_HUD()
  {
    for (int i = 0; i < hudList.Count; i++)
    {
      // A label counts as free while it is inactive, so it returns to the pool only when it is
      // deactivated.
      if (!hudList[i].gameObject.activeInHierarchy)
      {
        return hudList[i];
      }

    }

    return null;

  }


  public void call_HUDLabel(HUDTYPE _hudlabel, int _value, Transform target, float addheight = 0)
  {
    var hud = get_HUD();
    if(hud == null)
      return;


    Color _color = Color.white;
    switch(_hudlabel)
    {
      case HUDTYPE.AVATAR_SUFFER:
        _color = Color.red;
        break;

      // White loses blue, then green, as enemy damage rises: 450 gives (1,1,0.3), and 1000 or more
      // gives (1,0.65,0). Below 200 the label stays white.
      case HUDTYPE.ENEMY_SUFFER:
        {
          //color setting
          if (_value >= 200 && _value < 400)
            _color.b = 0.5f;
          else if(_value >= 400 && _value < 600)
            _color.b = 0.3f;
          else if (_value >= 600 && _value < 800)
            _color.b = 0.2f;
          else if (_value >= 800 && _value < 1000)
            _color.b = 0.0f;
          else if(_value >= 1000)
          {
            _color.g = 0.65f;
            _color.b = 0.0f;
          }

        }
        break;
      case HUDTYPE.HEAL:
        _color = Color.green;
        break;
    }



    hud.transform.eulerAngles = VVector3.GetVec3(45f, -45, 0);

    hud.transform.position = target.position + VVector3.GetVec3(0, addheight, 0);
    hud.gameObject.layer = LayerMask.NameToLayer("HUD");
    hud.gameObject.SetActive(true);
    hud.Set_Message(_color, _value.ToString());

  }

  /// <summary>
  /// The labels sit under the effect manager, not under this object, so destroying this object
  /// leaves them in place.
  /// </summary>
  public void Release()
  {
    
    if(hudList != null)
      hudList.Clear();
    hudList = null;
    instance = null;
    
	  Destroy(this);
    Destroy(this.gameObject);
  }

}
