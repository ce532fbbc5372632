using UnityEngine;

/// <summary>
/// Interface for Ferr2D Paths.
/// </summary>
public interface Ferr2D_IPath
{
	/// <summary>
	/// This is the interface's only member, so any path can be rebuilt through it alone.
	/// </summary>
	void Build(bool aFullRebuild);
}
