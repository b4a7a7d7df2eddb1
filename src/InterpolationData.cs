/*
 * Carries a float timer and an int hp together as one serializable object.
 */
using System;

[Serializable]
public class InterpolationData
{
  public float timer;
  public int hp;
  
  public InterpolationData(float timer, int hp)
  {
    this.timer = timer;
    this.hp = hp;
  }
  
  /// <summary>
  /// Leaves timer and hp at zero.
  /// </summary>
  public InterpolationData()
  {
  }
}
