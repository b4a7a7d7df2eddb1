/*
 * Places a fixed map object. Init reads a building index from args[0] and, if present, a scale
 * factor from args[1]. It then records the Base sprite's position and sets its draw order.
 * UpdateUserState turns off dragging and selecting for it.
 */
using UnityEngine;
using UnityEngine.UI;
using JalroRio;

public class ObjectObstacle : ObjectBase {
	public BoxCollider boxCollider;
	private Vector3 shakeObjectOrgPos;

	protected override void Awake() {
		base.Awake();

	}

	// Deco_Object Init
	public override void Init(int sizeX, int sizeZ, int posX, int posZ, bool walkable, params object[] args) {
		base.Init(sizeX, sizeZ, posX, posZ, walkable, args);

		// The value goes through ToString, so both a boxed int and a string parse. An empty args
		// array throws.
		bldg_idx = int.Parse(args[0].ToString());

		transform.localScale = Vector3.one;
		if (args.Length >= 2) {
			// args[1] must be a boxed double, because unboxing any other numeric type throws. For
			// 1.5 the scale becomes (1.5, 1.5, 1.5), which is also stored as orgScale.
			orgScale = this.transform.localScale = this.transform.localScale * (float)(double)args[1];
		}

		shakeObjectOrgPos = objectView.BaseLocalPosition;

		// Object Render Sorting
		ComputeRenderQ(false);
	}

	// canActive 갱신해주기
	public override void UpdateUserState() {
		canDrag		= false;
		canSelect	= false;
	}

	public override void OnSelect(bool isSelect) {
		// 선택할 수 없으면 준비해제
		if (!this.canSelect) {
			// Once UpdateUserState has cleared canSelect, every select or deselect request stops
			// here and never reaches the base class.
			return;
		}

		base.OnSelect(isSelect);
	}

	// y 에 따른 sorting
	public override void ComputeRenderQ(bool forceTop = false) {
		objectView.ComputeRenderQ(SortLayer(), forceTop);
	}
}
