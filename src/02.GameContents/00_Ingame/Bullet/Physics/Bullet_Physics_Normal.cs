/*
 * Each frame, once the base update lets it run, moves the bullet to the point its callback
 * returns; trigger contacts go to the base handler.
 */
using UnityEngine;

public class Bullet_Physics_Normal : BulletBase
{
  

  public override void Move_Update()
  {
    if(!BaseUpdate())
      return;
    
    
    if(CallbackCalculateVolocity != null)
    {
      Vector3 target = CallbackCalculateVolocity();
      // Turning before moving points the bullet from its old position toward the new point.
      tr.LookAt(target, Vector3.up);
      tr.position = target;
    }
  }

  


  public void OnTriggerEnter(Collider other)
  {
     Base_Trigger(other);
  }

}
