/*
 * Holds only a nested enum that names avatar stat categories, from battle type to MP.
 */
using UnityEngine;
public class CreateAvatar_UIStat : MonoBehaviour
{
    public enum Type
    {
        BattleType,
        Hp,
        Ap,
        Range,
        MoveSpeed,
        Mp,

    }
}
