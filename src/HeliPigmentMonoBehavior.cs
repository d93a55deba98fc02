using UnityEngine;

/// <summary>
/// Tuning and parts of an enemy paint helicopter (HeliPigment): how it flies, sways and drops its
/// bombs. FlyingParent carries the visual (height and roll), ShellParent holds the bomb being
/// carried.
/// </summary>
public class HeliPigmentMonoBehavior : UnitMonoBehaviour
{
    [Header("Parts")]
    public Transform FlyingParent;
    public Transform ShellParent;

    [Header("Flight")]
    public float FlyingSpeed = 20f;
    public float MaxFlyingHeight = 6f;
    public float FlyingHeightVariationFrequency = 1f;
    public float RandomHeightAmplitude = 0.5f;
    public float SpeedComingBackToHeight = 2f;
    public float ProgressCircleSpeed = 1f;
    public float TurningRadius = 10f;
    public float TimePerCircle = 4f;
    public float ReloadingSpeed = 3f;

    [Header("Sway")]
    public float SelfRotationAmplitude = 15f;
    public float SelfRotationSpeed = 2f;
    public float LaunchingHeightGain = 1.5f;
    public float BonusRotationAmplitudeLaunchingBomb = 10f;

    [Header("Bomb")]
    public float ShootDistanceMax = 15f;
    public float BombFallTime = 0.6f;
    public AnimationCurve BombTrajectoryY = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public float DamagingAreaRadius = 4f;

    protected override Unit CreateUnit()
    {
        return new HeliPigment();
    }
}
