/*
 * Lets a widget control the 3D preview by touch: drags spin slot 0's object about its Y axis by
 * the horizontal drag. Clicks run the listed delegates or, if there are none, play Attack with
 * sound.
 */
using UnityEngine;
using System.Collections.Generic;
using Global;
using JalroRio;

namespace JalroRio
{
	public class UI3DCameraTouchAction : MonoBehaviour
	{
		public List<EventDelegate> onClick = new List<EventDelegate>();

		string touchAnimName;
		
		bool isRotate = false;
		bool isDrag = false;

		public void OnClick()
		{
			if (onClick.Count > 0)
			{
				EventDelegate.Execute(onClick);
			}
			else
			{
				if( isDrag == false)
				{
					SingletonBase< UI3DCamera>.Instance.SetAnimation(UNIT_ANIMATION_CLIP.Attack, true);
				}
			}
		}
		
		void OnDragStart()
		{
			isDrag = true;
		}
		
		void OnDrag( Vector2 delta)
		{
			SingletonBase< UI3DCamera>.Instance.SetRotate(0, -delta.x, 0);
		}
		
		void OnDragEnd()
		{
			isDrag = false;
		}
	}
}
