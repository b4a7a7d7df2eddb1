/*
 * Shows one pooled character model under this transform for display in the UI. Spawn takes a model
 * from UnitPool, sets its scale, centers it and turns it 180 degrees about Y. It then moves every
 * child renderer onto the "UI" layer and can override material render queues, recording the old
 * values. Despawn returns the model to the pool and restores the scale, layers and queues.
 * Dragging turns the model, and the Play methods broadcast animator triggers to it.
 */
using UnityEngine;
using System.Collections.Generic;

using CalvaLix;
using JalroRio;
using Global;

public class UIUnit : MonoBehaviour
{
	/// <summary>
	/// Hold the original layers and render queues recorded by Spawn; Despawn replays and empties
	/// them. Dictionary.Add throws on a duplicate key, so they must be empty when Spawn records.
	/// </summary>
	private Dictionary<Renderer, int> dictRendererLayer = new Dictionary<Renderer, int>( );
	private Dictionary<Material, int> dictRenderQueue = new Dictionary<Material, int>( );

	private Transform tr;

	private Transform spawnedCharacterTransform;
	/// <summary>
	/// The pooled model's own scale, put back in Despawn before the next use.
	/// </summary>
	private Vector3 spawnedCharacterLocalScale;

	public Transform getAvatar
	{
		get { return spawnedCharacterTransform != null ? spawnedCharacterTransform : null; }
	}

	/// <summary>
	/// Replaces the model's scale on spawn; a value of 2 gives a local scale of (2, 2, 2).
	/// </summary>
	public float scaleFactor = 1.0f;
	public bool ignoreTimeScale = false;

	//-------------------------------------------------------------------------
	// Methods
	//-------------------------------------------------------------------------
	//

	public void Awake( )
	{
		this.tr = this.transform;
	}

	/// <summary>
	/// The default renderQueue of -1 leaves materials untouched; any value of 0 or more is written
	/// to every material of every child renderer.
	/// </summary>
	public void Spawn(string prefabName, int renderQueue = -1)
	{
		if ( this.spawnedCharacterTransform != null )
		{
			// 이미 캐릭터가 생성되어 있는 경우
			this.Despawn( );
		}

		// The model is parented under tr, so Awake must have run before Spawn.
		this.spawnedCharacterTransform = SingletonBase<UnitPool>.Instance.RequestSpawn( prefabName, this.tr, string.Empty );
		this.spawnedCharacterLocalScale = this.spawnedCharacterTransform.localScale;
		this.spawnedCharacterTransform.localScale = Vector3.one * this.scaleFactor;
		this.spawnedCharacterTransform.localPosition = Vector3.zero;

		this.spawnedCharacterTransform.localRotation = Quaternion.Euler( new Vector3( 0.0f, 180.0f, 0.0f ) );

		if (this.ignoreTimeScale)
			this.spawnedCharacterTransform.gameObject.AddComponent<UnscaleTimeAnimators>( );

		ChangeLayerAndRenderQueue(renderQueue);
	}

	public void Despawn( )
	{
		if ( this.spawnedCharacterTransform != null )
		{
			SingletonBase<UnitPool>.Instance.ReturnSpawned( this.spawnedCharacterTransform );

			this.spawnedCharacterTransform.localScale = this.spawnedCharacterLocalScale;
		
			RestoreLayerAndRenderQueue();
		}
		this.spawnedCharacterTransform = null;
	}

	private void ChangeLayerAndRenderQueue(int renderQueue)
	{
		if (spawnedCharacterTransform == null) { return; }

		Renderer[] childRenderers = spawnedCharacterTransform.GetComponentsInChildren<Renderer>(true);
		for (int i = 0; i < childRenderers.Length; ++i)
		{
			Renderer renderer = childRenderers[i];
			
			dictRendererLayer.Add(renderer, renderer.gameObject.layer);
			renderer.gameObject.layer = LayerMask.NameToLayer("UI");
			
			if (renderQueue >= 0)
			{
				// Unity's Renderer.materials gives this renderer's own material instances, so the
				// queue change does not touch the shared asset.
				for (int index = 0; index < renderer.materials.Length; ++index)
				{
					Material mat = renderer.materials[index];
					dictRenderQueue.Add(mat, mat.renderQueue);

					mat.renderQueue = renderQueue;
				}
			}
		}
	}

	private void RestoreLayerAndRenderQueue()
	{
		Dictionary<Renderer, int>.Enumerator layerEnumerator = dictRendererLayer.GetEnumerator();
		while (layerEnumerator.MoveNext())
		{
			KeyValuePair<Renderer, int> kvp = layerEnumerator.Current;
			// An exception while restoring one renderer's layer is swallowed, so the loop goes on
			// with the rest.
			try
			{
				kvp.Key.gameObject.layer = kvp.Value;
			}
			catch (System.Exception)
			{
			}
		}
		dictRendererLayer.Clear();

		Dictionary<Material, int>.Enumerator renderQueueEnumaerator = dictRenderQueue.GetEnumerator();
		while (renderQueueEnumaerator.MoveNext())
		{
			KeyValuePair<Material, int> kvp = renderQueueEnumaerator.Current;
			kvp.Key.renderQueue = kvp.Value;
		}
		dictRenderQueue.Clear();
	}

	void OnDrag( Vector2 delta )
	{
		// A drag with delta.x of 10 turns the model by -10 degrees about its Y axis.
		if ( this.spawnedCharacterTransform != null )
		{
			this.spawnedCharacterTransform.Rotate( 0.0f, -delta.x, 0.0f );
		}
	}

	//-------------------------------------------------------------------------
	// Animations
	//-------------------------------------------------------------------------
	//

	public void PlayVictory( )
	{
		if ( this.spawnedCharacterTransform == null )
		{
			// 준비되지 않음
			return;
		}

		// BroadcastMessage calls SetTrigger with the trigger name on the model and its children;
		// DontRequireReceiver avoids an error when no component has that method.
		this.spawnedCharacterTransform.BroadcastMessage( "SetTrigger", "tVictory", SendMessageOptions.DontRequireReceiver );
	}

	public void PlayDefeat( )
	{
		if ( this.spawnedCharacterTransform == null )
		{
			// 준비되지 않음
			return;
		}
		
		this.spawnedCharacterTransform.BroadcastMessage( "SetTrigger", "tDefeat", SendMessageOptions.DontRequireReceiver );
	}

	public void PlaySkillCut( )
	{
		if ( this.spawnedCharacterTransform == null )
		{
			// 준비되지 않음
			return;
		}
		
		this.spawnedCharacterTransform.BroadcastMessage( "SetTrigger", "tSkill_Cut", SendMessageOptions.DontRequireReceiver );
	}
}
