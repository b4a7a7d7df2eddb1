// The bullet the pools hand out (BulletManager, ParticleTrigger name it "Bullet"): it is the game's normal physics bullet.
public class Bullet : Bullet_Physics_Normal
{
}

/// <summary>
/// 발사체의 이동 방식 (TableBullet 의 bullet_type 으로 BulletBase.SetBulletType 이 정한다).
/// </summary>
public enum Bullet_Type
{
	Straight,
	High_Angle,
	Guided,
	High_Angle_Ground,
	DropDown,
	Circle,
	Cylinder,
	Beam,
}
