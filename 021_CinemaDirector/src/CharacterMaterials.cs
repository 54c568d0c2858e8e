/// <summary>
/// A knight's material set, assigned in the inspector.
/// </summary>
[System.Serializable]
public class CharacterMaterials
{
}
