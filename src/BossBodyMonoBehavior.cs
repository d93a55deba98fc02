/*
 * Holds inspector-set mount points for cannons and decorations, plus the boss body's visual,
 * shadow and particles.
 */
using UnityEngine;

public class BossBodyMonoBehavior : MonoBehaviour
{
	public Transform PositionMainCanon; 
	public Transform[] PositionCanons;
	public Transform PositionBackDeco;
	public Transform PositionFrontDeco;

	// VFX
	public GameObject Visual;
	public GameObject Shadow;

	public ParticleSystem[] Particles;
}
