/*
 * Disposable view over a transform, with a root, a settable parent, position and rotation both
 * plain and in world space, scale, and an enabled switch.
 */
using System;
using UnityEngine;

namespace PrineFen.Foundation.Unity
{
	/// <summary>
	/// Interface for generic Game View object.
	/// </summary>
	public interface IUnityGameView: IDisposable
	{
		Transform RootTransform { get; }
		Transform ParentTransform { get; set; }

		Vector3 Position { get; set; }
		Vector3 WorldPosition { get; set; }

		Quaternion Rotation { get; set; }
		Quaternion WorldRotation { get; set; }

		Vector3 Scale { get; set; }

		bool Enabled { get; set; }
	}
}
