/*
 * Base for drag participants: group ties items, cursors, containers and panels together, and
 * center/size describe a 2D box. Start copies each from the BoxCollider only if it is still zero,
 * so values set earlier are kept.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class UIDragBase : MonoBehaviour
{
	public int group;

	[NonSerialized]
	public Vector2 center = Vector2.zero;

	[NonSerialized]
	public Vector2 size = Vector2.zero;

	private void Start()
	{
		BoxCollider component = base.gameObject.GetComponent<BoxCollider>();
		if (component != null)
		{
			if (this.center == Vector2.zero)
			{
				this.center.x = component.center.x;
				this.center.y = component.center.y;
			}
			if (this.size == Vector2.zero)
			{
				this.size.x = component.size.x;
				this.size.y = component.size.y;
			}
		}
	}
}
