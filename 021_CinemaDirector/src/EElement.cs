/// <summary>
/// Numbers elements from 0 upward, with NONE at -1 and COUNT at 20, the number of real elements.
/// </summary>
public enum EElement
{
    NONE = -1,
    AIR,
    ANIMAL,
    ARMOR,
    BIRD,
    DRAGON,
    EARTH,
    ELECTRICITY,
    EXPLOSION,
    FIRE,
    FOOD,
    ICE,
    INSECT,
    LIGHT,
    MAGIC,
    MONSTER,
    PLANT,
    POISON,
    SOUND,
    WATER,
    WEAPON,
    COUNT
}
