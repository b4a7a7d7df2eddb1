/*
 * Relays trigger entries from a child collider to the Bullet on its grandparent when the other
 * object's layer equals the bullet's target layer.
 */
using UnityEngine;

public class ParticleTrigger : MonoBehaviour
{
    private Bullet parentBullet;

    void Awake()
    {
        parentBullet = transform.parent.parent.GetComponent<Bullet>();
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == parentBullet.TargetLayerMask)
        {
            parentBullet.OnTriggerEnter(other);
        }
    }
}
