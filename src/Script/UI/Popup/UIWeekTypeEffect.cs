/*
 * Shows a particle effect chosen by the current day of the week under this object, and swaps it
 * whenever TimeManager reports a different day. LoadEffect destroys the previous instance and
 * builds the effect name from the day's numeric value. It loads the effect from PatchManager when
 * that manager has the key, and from ResourceLoader otherwise. It then parents the effect here at
 * this object's layer and scale, and sets up each child particle system so NGUI draws it just
 * above this object's widget depth.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JalroRio;
using UnityEngine;

/// <summary>
/// 요일별 파티클 출력
/// </summary>
public class UIWeekTypeEffect : MonoBehaviour {
    /// <summary>
    /// Starts at the enum's default day, so Start loads that day's effect first, and the first
    /// Update replaces it when TimeManager's day differs.
    /// </summary>
    DayOfWeek weekType;
    GameObject effObj;

    /// <summary>
    /// 파티클 크기 조절
    /// </summary>
    public float particleScale = 1f;

    IEnumerator Start()
    {
        yield return StartCoroutine( LoadEffect() );
    }

    void Update()
    {
        if( TimeManager.Instance.week_type != weekType )
        {
            weekType = TimeManager.Instance.week_type;
            StartCoroutine( LoadEffect() );
        }
    }

    IEnumerator LoadEffect()
    {
        Destroy( effObj );
        string effName = string.Format( "FX_sevengate_{0}", (int)weekType );

        // Patched content takes priority over ResourceLoader. ReApplyShaders is added only when
        // running in the Windows editor, and only if the instance lacks it.
        if( PatchManager.Instance.isContainKey( effName ) )
        {
            effObj = PatchManager.Instance.Load_File_Sync_Inst<GameObject>( effName );
            if( effObj != null )
            {
                effObj.name = effName;
                if( Application.platform == RuntimePlatform.WindowsEditor &&
                    effObj.GetComponent<ReApplyShaders>() == null )
                    effObj.AddComponent<ReApplyShaders> ();
            }
        }
        else
        {
            effObj = ResourceLoader.GetInstance( ResourceLoader.DATA.EFFECT, effName );
        }

        if( effObj != null )
        {
            Transform effTrans = effObj.transform;
            effTrans.parent = this.transform;
            effTrans.localPosition = Vector3.zero;
            effTrans.localRotation = Quaternion.identity;
            effTrans.localScale = Vector3.one * particleScale;
            NGUITools.SetChildLayer(effTrans, this.gameObject.layer);

            int depth = 0;


            UIWidget widget = GetComponent<UIWidget>();
            if( widget != null )
            {
                depth = widget.depth;
            }

            // Searches the whole object, not only the new effect.
            ParticleSystem[] ps = gameObject.GetComponentsInChildren<ParticleSystem>();


            for( int a = 0; a < ps.Length; a++ )
            {

                ParticleSystem.MainModule main = ps[a].main;
                // Hierarchy scaling makes the particles follow the transform scale, so
                // particleScale applied above also resizes them.
                main.scalingMode = ParticleSystemScalingMode.Hierarchy;

                Renderer render = ps[a].GetComponent<Renderer>( );

                UIUnityRenderer crenderer = ps[a].GetComponent<UIUnityRenderer>();
                if( crenderer == null )
                {
                    crenderer = ps[a].gameObject.AddComponent<UIUnityRenderer>();
                }
                // Example: widget depth 10 and renderer sortingOrder 2 give depth 13. The sorting
                // layer and order are then reset to 0, so the particles are placed by the NGUI
                // depth.
                crenderer.depth = depth + render.sortingOrder + 1;
                crenderer.width = 2;
                crenderer.height = 2;

                render.sortingLayerID = 0;
                render.sortingOrder = 0;
            }
        }

        yield return null;
    }

    void OnDestroy()
    {
        Destroy( effObj );
    }
}
