/*
 * Fires a burst of nbShoot shots along the forward axis at evenly spaced ranges, one every
 * coolDown seconds, each hitting Player1 units within 2 units horizontally. When several cannons
 * share a burst, SetShootLimitation makes each fire only on its own turns, and the object returns
 * to its pool when the burst ends.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ShooterRafale : MonoBehaviour
{
    public bool FXOnly;
    public GameObject FXRoot;
    public GameObject FX;
    public int EmitterItemIndex;
    GenericUnit m_unit;

    int m_canonIndex = 0;

    public int nbShoot = 12;
    public float coolDown = 0.03f;
    public float Rangemin = 6f;
    public float RangeStep = 1.5f;
    int m_shootPerTick = 9;


    public void Initialise(GenericUnit unit, int shootcount, float shootCountdown, float rangemin, float rangemax, int emitterIndex = -1)
    {
        m_unit = unit;
        nbShoot = shootcount;
        coolDown = shootCountdown;
        Rangemin = rangemin;
        // rangemax itself is never reached: min 6, max 24 and 12 shots give a step of 1.5 and
        // ranges 6 to 22.5.
        RangeStep = (rangemax - rangemin) / shootcount;
        EmitterItemIndex = emitterIndex;

        // The coroutine runs up to its first wait at once, so limits set after Initialise apply
        // only from the second shot.
        StartCoroutine(ShootCoroutine());
    }

    public void SetShootLimitation(int i, int effectiveShooterCount)
    {
        m_canonIndex = i;
        m_shootPerTick = effectiveShooterCount;
    }

    IEnumerator ShootCoroutine()
    {
        List<float> Ranges = new List<float>();

        for( int i = 0; i < nbShoot; i++ )
        {
            Ranges.Add( Rangemin + i * RangeStep );
        }

        Ranges.Sort();

        int tick = 0;

        for( int i = 0; i < nbShoot; i++ )
        {
            // Fires when m_canonIndex - tick lies between 0 and m_shootPerTick - 1; with 3 per
            // tick, tick cycles 0, 3, 6, so cannon 4 fires on shots 1, 4, 7 and 10.
            if( ( m_canonIndex - tick ) / m_shootPerTick == 0 && m_canonIndex - tick >= 0 )
            {
                Vector3 TargetPosition = this.transform.position + this.transform.forward * Ranges[i];
                TargetPosition.y = 0;

                ShootAt( TargetPosition );

                GameObject go = PoolManager.Spawn(FX);
                go.transform.parent = FXRoot.transform;
                go.transform.localPosition = Vector3.zero;
                go.transform.localRotation = Quaternion.identity;
            }

            tick = ( tick + m_shootPerTick ) % ( m_shootPerTick * m_shootPerTick );

            yield return new WaitForSeconds(coolDown);
        }
        
        GetComponent<PoolObject>().Despawn();
    }

    void ShootAt( Vector3 position )
    {
        AudioController.Play( "Fight_Merc_Schwarzy_Ricochets" );
        string SoundToPlay = "Fight_Veh_Van0{0}_Shoot_Rnd";
        string SoundToPlayAsString = SoundToPlay.Replace( "{0}", m_unit.Level.ToString() );
        AudioController.Play( SoundToPlayAsString );

        var missExplosion = PoolManager.Spawn(Resources.Load("Feedbacks/LittleExplosion") as GameObject, position, Quaternion.identity);
        missExplosion.GetComponent<SpriteColorSwitcher>().enabled = true;

        var squads = SoldiersManager.Instance.GetSquads( PlayerNumber.Player1 );
        foreach( var squad in squads )
        {
            // Walking backwards keeps the loop valid if a hit removes a unit from squad.Units.
            for( int i = squad.Units.Count - 1; i >= 0; --i )
            {
                if( GenericTool.GetDistanceWithoutYSq( squad.Units[i].Position, position ) < 4f )
                {
                    DoDamage( squad.Units[i] );
                }
            }
        }
    }

    void DoDamage( Unit unit )
    {
        // A kill is credited to the emitter item only when this hit took the unit from alive to
        // dead.
        bool notAlreadyDead = unit.Life > 0;

        unit.Hit( 1000 );

        if( notAlreadyDead && EmitterItemIndex != -1 && unit.Life <= 0 )
            GameHistoriesManager.Instance.AddLoseSoldierFromItemAction( 1, EmitterItemIndex );
    }
}
