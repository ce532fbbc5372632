/*
 * Three distortion shapes, PLANE, SPHERE and CYLINDER, valued zero to two.
 */
using UnityEngine;

public enum FPDistortionType {
	PLANE,
	SPHERE,
	CYLINDER
}
