using UnityEngine;

public class ManaPoint : MonoBehaviour
{
}

public class AvatarSpawnCircle : MonoBehaviour
{
}

public class Unit_Hit : MonoBehaviour
{
}

public class CameraShake : MonoBehaviour
{
}

public class LightningBolt
{
}

public class EffectDisableTime : MonoBehaviour
{
}

public class DefenceCollider : MonoBehaviour
{
}

public class ParticleScaler : MonoBehaviour
{
}

public class AvatarAnimationHandler : MonoBehaviour
{
}

public class ArrowPoint : MonoBehaviour
{
}

public class RenderSort : MonoBehaviour
{
}
