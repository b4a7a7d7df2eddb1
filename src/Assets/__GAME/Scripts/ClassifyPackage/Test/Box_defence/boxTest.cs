/*
 * Drops this box from above onto its spot after a configurable delay, then plays a decaying wobble
 * before handing control back to the Animator.
 */
using UnityEngine;
using System.Collections;

public class boxTest : MonoBehaviour {

    public float delay;
    public Animator animator;     

	// Use this for initialization
	IEnumerator Start ()
    {
        // Start 500 units up in local Y, keeping X and Z; the Animator stays off so it cannot
        // override the tween-driven position and rotation.
        transform.localPosition = VVector3.GetVec3(transform.localPosition.x, 500, transform.localPosition.z);
        animator.enabled = false;
        yield return YieldInsturctionCache.WaitForSeconds(delay);
        DownBox();
	}

	
	// Update is called once per frame
	void Update ()
    {
	
	}

    void DownBox()
    {
        LeanTween.moveLocalY(this.gameObject, -250, 0.7f).setEase(LeanTweenType.easeInCubic).setOnComplete(() => { Shake();});
    }

    void Shake()
    {
        float angle = 40;
        // With angle 40 the wobble starts at 8 degrees and is faded to zero below.
        float initialAngle = angle * 0.2f;
        float shakeTime = 0.32f;
        float unShakeTime = 1f;
               
        var shakeTween = LeanTween.rotateAroundLocal(this.gameObject, VVector3.GetVec3(1, 0, 1), initialAngle, shakeTime).setEase(LeanTweenType.easeShake).setLoopClamp().setRepeat(-1);

        LeanTween.value(this.gameObject, initialAngle, 0, unShakeTime).setOnUpdate((val) =>
        {
            shakeTween.setTo(VVector3.GetVec3(1, 0, 1) * val);

        }).setEase(LeanTweenType.easeOutQuad).setOnComplete(()=> { animator.enabled = true; });
    }
}
