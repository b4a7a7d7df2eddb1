using UnityEngine;

// Base of the unit modes: the unit they belong to.
public class UnitMode_Base : MonoBehaviour
{
}

// Base of the moving unit modes: follows a path from the Seeker towards a target point.
public class AIPath_Clone : MonoBehaviour
{
}

public class UnitMode_DropdownMove : UnitMode_Base
{
}

public class UnitAI : MonoBehaviour
{
}

public class AvatarAI : MonoBehaviour
{
}
