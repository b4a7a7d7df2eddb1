/*
 * Places the upgrade flag under its parent and sets its Base sprite's draw order. The tr getter
 * caches both the transform and that sprite on first read, so SetOrder works only after tr has
 * been read, for example by SetPosition.
 */
using UnityEngine;

public class UpgradeFlag : MonoBehaviour {
	private tk2dSprite baseSprite;

	private Transform _tr;
	private Transform tr {
		get {
			if (this._tr == null) {
				this._tr = transform;
				this.baseSprite = _tr.FindChild("Base").GetComponent<tk2dSprite>();
			}
			return this._tr;
		}
	}

	void Awake() {
		
	 }

	public void SetPosition(float x, float z) {
		this.SetPosition(VVector3.GetVec3(x, 0.0f, z));
	}

	public void SetPosition(Vector3 pos) {
		this.tr.localPosition = pos;
	}

	public void SetOrder(int order) {
		this.baseSprite.SortingOrder = order;
	}

	// Use this for initialization
	void Start() {
	 
	}
  
	// Update is called once per frame
	void Update() {
	 
	}
}
