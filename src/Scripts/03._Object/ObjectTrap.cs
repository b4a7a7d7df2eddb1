/*
 * A map object type that adds nothing to ObjectBase.
 */
using UnityEngine;

public class ObjectTrap : ObjectBase {
	protected override void Awake() {
		base.Awake();
	}
}
