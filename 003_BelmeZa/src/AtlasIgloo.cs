using BelmeZa;

/// <summary>
/// The game's atlas: one atlas data entry per resolution tier index (ResolutionData.m_ResolutionIndex).
/// </summary>
public class AtlasIgloo : AbstractAtlasIgloo<int>
{
}
