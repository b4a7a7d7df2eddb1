using UnityEngine;

public class Bullet : BulletBase
{
}

public enum Bullet_Type
{
}
