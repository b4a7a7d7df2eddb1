/*
 * Turns this object each physics step so its forward matches the camera's forward, using the
 * camera NGUI finds for its layer if none is set.
 */
using UnityEngine;

public class UIBillboard : MonoBehaviour
{
	public Camera m_targetCamera;


	private Transform m_trans;
	
	
	Camera lookCamera
	{
		get
		{
			if( m_targetCamera == null)
			{
				m_targetCamera = NGUITools.FindCameraForLayer( gameObject.layer);
			}
			return m_targetCamera;
		}
	}
	
	Transform trans
	{
		get
		{
			if( m_trans == null)
			{
				m_trans = transform;
			}
			return m_trans;
		}
	}
	
	void FixedUpdate()
	{
		trans.forward = lookCamera.transform.forward;
	}
}
