using UnityEngine;

/// <summary>
/// Keeps a UI object over a 3D target: the target's point seen by the game camera is placed on the UI camera,
/// then moved by the revision offset. With disableIfInvisible the children hide while the target is off screen.
/// </summary>
public class FollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
	public bool disableIfInvisible = true;
	public float revisionPosX = 0f;
	public float revisionPosY = 0f;

	void LateUpdate()
	{
		if (target == null)
		{
			return;
		}

		if (gameCamera == null || uiCamera == null)
		{
			transform.position = target.position;
		}
		else
		{
			Vector3 sp = gameCamera.WorldToScreenPoint(target.position);
			bool isVisible = (gameCamera.orthographic || sp.z > 0f) && sp.x >= 0f && sp.x <= Screen.width && sp.y >= 0f && sp.y <= Screen.height;
			if (disableIfInvisible)
			{
				for (int i = 0; i < transform.childCount; i++)
				{
					transform.GetChild(i).gameObject.SetActive(isVisible);
				}
			}
			if (isVisible == false)
			{
				return;
			}
			transform.position = uiCamera.ScreenToWorldPoint(new Vector3(sp.x, sp.y, 0f));
		}

		Vector3 p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x) + revisionPosX, Mathf.Round(p.y) + revisionPosY, 0f);
	}
}
