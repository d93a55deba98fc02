/*
 * A unit with no destination that, on each update, looks for the nearest unit in range with a
 * clear line of sight, turns its head toward it and slides a ground marker out along the head's
 * facing to the target's distance. UpdateInternal fixes the order: UpdateTarget refreshes
 * m_lastTargetPosition, UpdateAiming and UpdateWarning read it, then UpdateCork counts down any
 * disable. Shoot sends a shell along a Bezier arc that ends at the marker, while the shell's
 * Target is the stored target position. OnCorkEnabled shuts the turret down for a cooldown and
 * fades the marker and guide lines out; UpdateCork later pops the cork, resets the AI and fades
 * them back in. MTurret supplies the stats and scene parts and must be assigned, as
 * InitializePosition does, before Initialize or SetTeamInformation run.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vectrosity;

class Turret : Unit
{
    /// <summary>
    /// Seconds for the marker and guide lines to fade out when the cork is enabled, or back in when
    /// it pops; m_targetFadeTimer restarts from this value.
    /// </summary>
    private const float _targetFadeDuration = 1.0f;

    public delegate void OnDeathEvent(Turret turret);

    /// <summary>
    /// Flat list of every unit from the squads given to FindTarget; it is cleared and refilled on
    /// each full search instead of being reallocated.
    /// </summary>
    readonly List<Unit> m_unitsToShoot;
    readonly GameObject m_warningObject;

    public Material LineVectorMaterial;
    public TurretMonoBehavior MTurret;

    public OnDeathEvent OnDeath;

    ScriptBehavior _scriptBehaviour;
    /// <summary>
    /// Fade amount from 0 (fully visible) to 1 (dimmest), set from m_targetFadeTimer in
    /// UpdateTarget and read by each line-drawing and recoloring method.
    /// </summary>
    float _targetFadeCurrentValue;
    /// <summary>
    /// Seconds left of the cork disable; while above zero it blocks Shoot and flips the fade
    /// direction, and UpdateCork ends it.
    /// </summary>
    float m_corkTimer;
    float m_disableWarningTimer;
    int m_initialLife;
    /// <summary>
    /// Target position from the latest UpdateTarget, or null with no target; aiming, marker
    /// placement and ThrowBullet all stop when it is null.
    /// </summary>
    Vector3? m_lastTargetPosition;
    bool m_lookForTarget = true;
    float m_oldDistance;
    Shell.ShellPathInfos m_shellPathInfos;
    float m_targetFadeTimer;
    VectorLine m_warningDashLine;
    /// <summary>
    /// Current distance of the marker from the turret head, eased toward the target's horizontal
    /// distance by UpdateWarning.
    /// </summary>
    float m_warningDistance;
    float? m_warningImageTimer;
    VectorLine m_warningLine;
    VectorLine m_warningLineE;
    VectorLine m_warningLineP;
    VectorLine m_warningLineTransparent;

    /// <summary>
    /// Spawns the ground marker at once, 0.1 above Position, and starts its Appear animation;
    /// InitializePosition later moves it to the real spot.
    /// </summary>
    public Turret()
    {
        m_unitsToShoot = new List<Unit>();
        m_warningObject = GameObjectExtension.Instantiate("TargetTank", Position + new Vector3(0, 0.1f, 0), Quaternion.identity);
        m_warningObject.GetComponentInChildren<SpriteAnimable>().DefaultAnimation = "Appear";
        m_warningObject.GetComponentInChildren<SpriteAnimable>().enabled = true;
    }

    public override float Spacing { get { return 2f; } }

    public override float Radius { get { return 2f; } }

    public override bool HasDestination { get { return false; } }

    /// <summary>
    /// The looping sound starts only on a false-to-true change and stops only on true-to-false, so
    /// setting the same value twice plays nothing.
    /// </summary>
    public override bool LookForTarget
    {
        get { return m_lookForTarget; }
        set
        {
            if (!m_lookForTarget && value)
            {
                PlayingLoopingSound = true;
            }
            else if (m_lookForTarget && !value)
            {
                PlayingLoopingSound = false;
            }

            m_lookForTarget = value;
        }
    }

    /// <summary>
    /// Playing is inferred from m_soundLoop being non-null; turning on plays a start clip and keeps
    /// the loop handle, turning off stops the loop, plays a stop clip and clears the handle.
    /// </summary>
    public bool PlayingLoopingSound
    {
        get { return m_soundLoop != null; }
        set
        {
            if (value && !PlayingLoopingSound)
            {
                AudioController.Play("Fol_Veh_TurretGen_Start");
                m_soundLoop = AudioController.Play("Fol_Veh_TurretGen_Lp");
            }
            else if (!value && PlayingLoopingSound)
            {
                if (m_soundLoop != null)
                {
                    m_soundLoop.Stop();
                }

                AudioController.Play("Fol_Veh_TurretGen_Stop");
                m_soundLoop = null;
            }
        }
    }

    public GameObject WarningObject
    { get { return m_warningObject; } }
    /// <summary>
    /// Builds a squad from the Turret prefab variant named by itemUpgrade (2 loads Turret2 and adds
    /// TurretAI2), disables the squad's shooting and places its first unit at position.
    /// </summary>
    public static Squad Create(Vector3 position, int itemUpgrade)
    {
        Squad squadTurret = SoldiersManager.Instance.CreateASquadOf(Resources.Load("Turret" + itemUpgrade), 100, Vector3.zero, null, 0);
        squadTurret.DisableShoot = true;
        squadTurret.FirstUnit.InitializePosition(position);
        squadTurret.AddAI("TurretAI" + itemUpgrade, 0.2f);
        return squadTurret;
    }

    /// <summary>
    /// Needs MTurret already set; records the starting life, paints the parts in player and enemy
    /// colors and hides the cork, which only OnCorkEnabled shows again.
    /// </summary>
    public override void Initialize()
    {
        m_initialLife = Life;
        SetMaterialColor();
        MTurret.Cork.SetActive(false);

        CylinderSize = 3.5f;
    }

    /// <summary>
    /// Copies the team information, then overwrites range, damage, area damage and rate with
    /// MTurret's values, so these stats come from the scene component rather than the team.
    /// </summary>
    public override void SetTeamInformation(TeamInformation teamInfos)
    {
        m_teamInformation = new TeamInformation(teamInfos);
        m_teamInformation.ShootRange = MTurret.Range;
        m_teamInformation.ShootAreaDamage = MTurret.ShootAreaDamage;
        m_teamInformation.ShootDamage = MTurret.ShootDamage;
        m_teamInformation.ShootRate = MTurret.ShootRate;
    }

    /// <summary>
    /// Animations advance even when dead; otherwise the steps must run in this order because
    /// UpdateTarget refreshes m_lastTargetPosition before UpdateAiming and UpdateWarning read it.
    /// Always returns false.
    /// </summary>
    public override bool UpdateInternal(bool stopMove)
    {
        UpdateAnimations();

        if (IsDead)
        {
            return false;
        }

        UpdateTarget();
        UpdateAiming();
        UpdateWarning();
        UpdateCork();

        return false;
    }

    void UpdateTarget()
    {
        // While the fade timer runs, the fade value climbs from 0 to 1 during a cork disable (1
        // minus timer) and falls from 1 to 0 after it (timer itself); alpha is 1 - 0.8 * value, so
        // at timer 0.25 during a disable the marker sits at alpha 0.4, never below 0.2. Once the
        // timer passes zero the value keeps its last result.
        if (m_targetFadeTimer > 0f)
        {
            exSprite[] sprites = m_warningObject.transform.GetComponentsInChildren<exSprite>();

            _targetFadeCurrentValue = m_corkTimer > 0f ? 1.0f - m_targetFadeTimer : m_targetFadeTimer;
            foreach (exSprite sprite in sprites)
            {
                Color sc = sprite.color;
                sprite.renderer.material.color = new Color(sc.r, sc.g, sc.b,
                    1f - 0.8f * _targetFadeCurrentValue);
            }

            m_targetFadeTimer -= Time.deltaTime;

            UpdateLineColors();
        }

        if (!LookForTarget)
        {
            return;
        }

        // FindTarget may return early on its throttle or keep the current target, so Target is
        // read afresh afterwards either way.
        List<Squad> squadsInRange = SoldiersManager.Instance.GetSquads(0);
        FindTarget(squadsInRange);
        if (Target == null)
        {
            m_lastTargetPosition = null;
            return;
        }

        m_lastTargetPosition = Target.Position;
    }

    void UpdateTimerWarning( )
    {
    }
    void UpdateWarning()
    {


        UpdateTimerWarning();

        if (!LookForTarget || m_lastTargetPosition == null)
        {
            return;
        }

        // Horizontal distance to the target; the marker uses only this length, not the target's
        // direction.
        Vector3 newDir = m_lastTargetPosition.Value - Position;

        newDir.y = 0;

        float distance = newDir.magnitude;

        // Eases m_warningDistance toward that distance by at most WarningSpeed per second and
        // snaps once within one step: at WarningSpeed 15 and a 0.02 s frame, a gap from 10 to 20
        // moves the marker to 10.3.
        float diff = distance - m_warningDistance;
        if (diff > Time.deltaTime * MTurret.WarningSpeed)
        {
            m_warningDistance += Time.deltaTime * MTurret.WarningSpeed;
        }
        else if(diff < -Time.deltaTime * MTurret.WarningSpeed)
        {
            m_warningDistance -= Time.deltaTime * MTurret.WarningSpeed;
        }
        else
        {
            m_warningDistance = distance;
        }

        
        // The marker is laid along the head's current facing, recovered as a unit vector through
        // Atan2 and Cos/Sin on x and z, so it sweeps with the head while UpdateAiming turns it.
        Transform topTurret = GameObject.transform.FindChild("Tourelle_");
        Vector3 dirTurret = topTurret.rotation * Vector3.forward;
        float turretAngleRadians = Mathf.Atan2(dirTurret.z, dirTurret.x);

        Vector3 canvasPosition = topTurret.position + new Vector3(Mathf.Cos(turretAngleRadians) * m_warningDistance , 0, Mathf.Sin(turretAngleRadians) * m_warningDistance);

       
        WarningObject.transform.position = canvasPosition + new Vector3(0, 0.1f, 0);


        Vector3 from = Position;
        Vector3 to = WarningObject.transform.position;

        // normalized.magnitude is 1 for any non-zero span, so guide lines are drawn only when the
        // marker is more than 5 units away; a zero span gives 0 and draws nothing.
        if( ( to - from ).magnitude > ( to - from ).normalized.magnitude * 5.0f )
        {
            Vector3 direction = ( to - from );
            // Trims the line: the end pulls 4.2 back from the marker and the start moves 3.2 out
            // from the turret at height 0.05, so a 10-unit span yields a line from 3.2 to 5.8.
            to = from + direction - direction.normalized * 4.2f;
            to = new Vector3(to.x, WarningObject.transform.position.y, to.z);
            from = new Vector3(from.x, 0.05f, from.z);
            from = from + direction.normalized * 3.2f;
            DrawLineFeedback(from, to);
        }
    }


    void UpdateLineColors( )
    {
        UpdateLineColor();
        UpdateLineFromWarningColor();


    }

    /// <summary>
    /// When the countdown crosses zero, plays the shoot animation, bursts an explosion at three
    /// times its prefab scale at the cork, hides the cork, returns State to None with a reset AI
    /// tree and starts the fade back in.
    /// </summary>
    void UpdateCork()
    {
        if (m_corkTimer > 0f)
        {
            m_corkTimer -= Time.deltaTime;
            if (m_corkTimer <= 0f)
            {
                Animation animation = GameObject.GetComponentInChildren<Animation>();
                if (animation == null)
                    animation = GameObject.GetComponent<Animation>();
                if (animation != null)
                    animation.Play("TurretShoot");


                Vector3 cork = MTurret.Cork.transform.position;

                GameObject explosion = GameObjectExtension.Instantiate("Feedbacks/Explosion", cork, Quaternion.Euler(30.0f,45f,0));
                explosion.transform.localScale = explosion.transform.localScale * 3;
                AudioController.Play("Fight_Merc_CrocTourelles_CorkExplosion");
                MTurret.Cork.gameObject.SetActive(false);


                State = "None";
                Squad.AITree.Reset();

                m_targetFadeTimer = _targetFadeDuration;
            }
        }
    }

    /// <summary>
    /// Draws the last quarter of the span (0.75 to 1) as 22 short segments stepping 0.04 back from
    /// the far end, each point pair one segment; alpha is the step position times the clamped fade,
    /// so the segment at the marker is brightest and they dim toward the 0.75 point.
    /// </summary>
    void DrawLineFromWarning(Vector3 from, Vector3 to)
    {
        Vector3[] lines = new[] { Vector3.Lerp(from, to, 0.75f), Vector3.Lerp(from, to, 1f) };

        int j = 0;
        int c = 0;
        int count = 50;
        var points = new Vector3[count];
        var colors = new Color[count / 2];
        for (float i = 1.0f; i > 0.15f; i -= 0.04f)
        {
            points[j++] = Vector3.Lerp(lines[0], lines[1], i);
            points[j++] = Vector3.Lerp(lines[0], lines[1], i - 0.04f);
            // Clamping 1 minus the fade to at least 0.2 keeps the segments faintly visible even at
            // full fade.
            float timeToEnd = Mathf.Clamp( 1f - _targetFadeCurrentValue, 0.2f, 1f);
            colors[c++] = new Color(150.0f, 150.0f, 150.0f, i * timeToEnd);
        }
        // The VectorLine is built once; afterwards only its points and colors are replaced.
        if (m_warningLineE == null)
        {
            m_warningLineE = new VectorLine("LineVector", points, colors, LineVectorMaterial , 0.5f);
        }
        else
        {
            m_warningLineE.UpdateMesh(points);
            m_warningLineE.SetColors(colors);
        }
        m_warningLineE.Draw3DFlat(to.y + 0.01f);


    }

    void UpdateLineFromWarningColor()
    {
        


        int c = 0;
        int count = 50;
        var colors = new Color[count / 2];
        for (float i = 1.0f; i > 0.15f; i -= 0.04f)
        {
            float timeToEnd = Mathf.Clamp( 1f - _targetFadeCurrentValue, 0.2f, 1f);
            colors[c++] = new Color(150.0f, 150.0f, 150.0f, i * timeToEnd);
        }
        
        if (m_warningLineE == null)
        {
            return;
        }
    }

    /// <summary>
    /// Builds two interleaved dashed lines in 1/30 steps: on each pass of p (step 2/30, p = 0
    /// skipped) the solid line gets p+1/30 to p+2/30 and the faint one p to p+1/30, so over a
    /// 6-unit span each dash is 0.2 long and solid and faint dashes alternate.
    /// </summary>
    void DrawLine(Vector3 from, Vector3 to)
    {
        int count = 30;
        if (m_warningLine != null)
        {
            // Existing lines are resized to the 30-point buffer before their meshes are replaced.
            m_warningLine.Resize(count);
        }
        if (m_warningLineTransparent != null)
        {
            m_warningLineTransparent.Resize(count);
        }
        
        var points = new Vector3[count];
        var pointsTransparent = new Vector3[count];
        int i = 0;
        int j = 0;
        Color colorInitial = new Color(150.0f, 150.0f, 150.0f, 1.0f );
        // The faint line's single color has alpha 0.1 with no fade, down to 0 at full fade, unlike
        // the solid dashes whose fade factor is clamped at 0.2.
        Color colorEnd = new Color(150.0f, 150.0f, 150.0f, 0.1f * ( 1f - _targetFadeCurrentValue ));
        
        var colors = new Color[count / 2];
        int k = 0;
        
        float distance = Vector3.Distance(to, from);
        float distanceDash = distance/2.0f;
        float intervalZone = distance/4.0f;
        float currentDistance = 0f;
        float opacityOri = 1f;
        for (float p = 0f; p < 1; p = p + 2.0f/count)
        {
         
            if( p < 1f && p > 0f )
            {
                if( Vector3.Distance(from, Vector3.Lerp(from, to, p + 1.0f / count)) > intervalZone + distanceDash)
                {
                    currentDistance = Vector3.Distance(from, Vector3.Lerp(to, from, p + 1.0f / count));
                }
                else if( Vector3.Distance(from, Vector3.Lerp(from, to, p +  1.0f / count)) < intervalZone )
                {
                    currentDistance = Vector3.Distance(from, Vector3.Lerp(from, to, p + 1.0f / count));
                }
                
                points[i++] = Vector3.Lerp(from, to, p + 1.0f / count);
                points[i++] = Vector3.Lerp(from, to, p + 2.0f / count);
                float timeToEnd = Mathf.Clamp( 1f - _targetFadeCurrentValue, 0.2f, 1f);
                colors[k++] = new Color(150.0f, 150.0f, 150.0f, opacityOri * timeToEnd );
                
                pointsTransparent[j++] = Vector3.Lerp(from, to, p);
                pointsTransparent[j++] = Vector3.Lerp(from, to, p + 1.0f / count);
            }
            
        }
        
        if (m_warningLine == null)
        {
            // Discrete line type makes each consecutive point pair a separate dash.
            m_warningLine = new VectorLine("DashedWhiteLine", points, colors, LineVectorMaterial , 0.5f, LineType.Discrete);
        }
        else
        {
            m_warningLine.UpdateMesh(points);
            m_warningLine.SetColors(colors);
        }
        
        m_warningLine.Draw3DFlat(to.y);
        
        
        // TRANSPARENT DASHED WHITE LINE
        if (m_warningLineTransparent == null)
        {
            m_warningLineTransparent = new VectorLine("WhiteTransparentDashedLine", pointsTransparent, colorEnd, LineVectorMaterial , 0.5f, LineType.Discrete);
        }
        else
        {
            m_warningLineTransparent.UpdateMesh(pointsTransparent);
            m_warningLineTransparent.SetColor(colorEnd);
        }
        m_warningLineTransparent.Draw3DFlat(to.y);
        
    }

    /// <summary>
    /// Reapplies fade-dependent colors to both dashed lines without moving them; its loop mirrors
    /// DrawLine's so it yields the same number of solid-dash colors. Does nothing until DrawLine
    /// has created the solid line.
    /// </summary>
    void UpdateLineColor()
    {
        
        int count = 30;

        Color colorEnd = new Color(150.0f, 150.0f, 150.0f, 0.1f * ( 1f - _targetFadeCurrentValue ));
        
        var colors = new Color[count / 2];
        int k = 0;
        
        float opacityOri = 1f;
        for (float p = 0f; p < 1; p = p + 2.0f/count)
        {
            
            if( p < 1f && p > 0f )
            {

                float timeToEnd = Mathf.Clamp( 1f - _targetFadeCurrentValue, 0.2f, 1f);
                colors[k++] = new Color(150.0f, 150.0f, 150.0f, opacityOri * timeToEnd );

            }
            
        }
        
        if (m_warningLine == null)
        {
            return;
        }
        else
        {
            m_warningLine.SetColors(colors);
            
            
        }
        
        
        // TRANSPARENT DASHED WHITE LINE
        if (m_warningLineTransparent == null)
        {
            return;
        }
        else
        {
            m_warningLineTransparent.SetColor(colorEnd);
        }
    }
    /// <summary>
    /// Euclidean distance over x and y only; z plays no part.
    /// </summary>
    float CalculateDistanceBetweenTwoPoints(Vector3 p1, Vector3 p2)
    {
        return Mathf.Sqrt((p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y));
    }

    /// <summary>
    /// Draws the bright end segment, then the dashed lines between the trimmed endpoints.
    /// </summary>
    void DrawLineFeedback(Vector3 from, Vector3 to)
    {
        DrawLineFromWarning(from, to);
        DrawLine(from, to);
    }

    /// <summary>
    /// Turns the head around the base's position toward the target, with a dead zone of 2 either
    /// side of zero; outside it the head rotates MaxRotationSpeed * 100 degrees per second (200 at
    /// the default 2) in the direction of the angle's sign.
    /// </summary>
    void UpdateAiming()
    {
        if (!LookForTarget)
            return;


        Vector3 dir;
        if (m_lastTargetPosition == null)
            return;

        dir = (m_lastTargetPosition.Value - Position);

        Transform bottom = GameObject.transform.FindChild("Base_");
        Transform top = GameObject.transform.FindChild("Tourelle_");

        float angle = GenericTool.AngleSigned(top.rotation * Vector3.forward, dir, Vector3.up);

        bool cogShouldMove = false;    
        if (angle > 2.0f)
        {
            top.RotateAround(bottom.position, Vector3.up, MTurret.MaxRotationSpeed * 100f * Time.deltaTime);
            cogShouldMove = true;
        }
        else if (angle < -2.0f)
        {
            top.RotateAround(bottom.position, Vector3.up, -MTurret.MaxRotationSpeed * 100f * Time.deltaTime);
            cogShouldMove = true;
        }

        // While turning, the two cogs spin 180 degrees per second in opposite senses, reversing
        // with the turn direction.
        if( cogShouldMove && MTurret.Cog != null )
            MTurret.Cog.eulerAngles = new Vector3(0f, MTurret.Cog.eulerAngles.y - Mathf.Sign(angle) * 180f*Time.deltaTime, 0f);
        if( cogShouldMove && MTurret.Cog2 != null )
            MTurret.Cog2.eulerAngles = new Vector3(0f, MTurret.Cog2.eulerAngles.y + Mathf.Sign(angle) * 180f*Time.deltaTime, 0f);
    }

    public override void Stop()
    {
    }

    /// <summary>
    /// Moves the GameObject, the unit position and the marker (0.1 above) together, and fetches
    /// MTurret, which Initialize, SetTeamInformation and most update methods dereference.
    /// </summary>
    public override void InitializePosition(Vector3 position)
    {
        GameObject.transform.position = position;
        Position = position;
        WarningObject.transform.position = Position + new Vector3(0, 0.1f, 0);

        MTurret = GameObject.GetComponent<TurretMonoBehavior>();

    }

    /// <summary>
    /// Teardown order: guide lines destroyed and marker told to disappear, squad center recomputed,
    /// death sound and animation, cannon thrown, all meshes painted black, smoke spawned, unit
    /// removed from its squad, marker given a 2 s DestroyDelay, then base kill hooks and finally
    /// OnDeath subscribers.
    /// </summary>
    protected override void InternalKill()
    {
        VectorLine.Destroy(ref m_warningLine);
        VectorLine.Destroy(ref m_warningLineTransparent);
        VectorLine.Destroy(ref m_warningLineE);
        VectorLine.Destroy(ref m_warningLineP);
        WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Disappear");

        Squad.ComputeCenterOfMass();

        AudioController.Play("Fol_Veh_TurretGen_Death");
        if (m_soundLoop != null)
        {
            m_soundLoop.Stop();
        }

        GameObject.animation.Play("TurretDie");

        GameObject.GetComponentInChildren<TurretDead>().ThrowCanon();
        MeshRenderer[] meshRenderer = GameObject.GetComponentsInChildren<MeshRenderer>();

        foreach (var o in meshRenderer)
        {
            o.material.color = new Color(0f, 0f, 0f, 1f);
        }

        GameObject tmp = GameObjectExtension.Instantiate("Feedbacks/Smoke", Position, Quaternion.identity);

        Squad.Remove(this);

        WarningObject.AddComponent<DestroyDelay>();
        WarningObject.GetComponent<DestroyDelay>().TimeToLive_s = 2f;

  

        OnKillArmoredUnit();
        ResetColorVehicle();

        if (OnDeath != null)
            OnDeath.Invoke(this);
    }

    /// <summary>
    /// Refused while the cork is active. Builds a cubic Bezier from 2 ahead and 3 above the turret
    /// to the marker, with control points 5 further and 2 higher at the start and 1 back and 8 up
    /// at the end, and drops ShootLine markers at t = 2/18 to 17/18 (16, ends excluded) before
    /// launching the shell.
    /// </summary>
    public override void Shoot()
    {
        if (m_corkTimer > 0f)
        {
            return;
        }

        Vector3 direction = m_warningObject.transform.position - Position;
        direction.y = 0;
        float distance = direction.magnitude;
        direction.Normalize();

        m_shellPathInfos.PositionStart = Position + direction * 2.0f + new Vector3(0, 3, 0);
        m_shellPathInfos.AnchorStart = m_shellPathInfos.PositionStart + direction * 5f + new Vector3(0, 2.0f, 0);
        m_shellPathInfos.PositionEnd = m_warningObject.transform.position;
        m_shellPathInfos.AnchorEnd = m_shellPathInfos.PositionEnd - direction * 1.0f + new Vector3(0, 8.0f, 0);


        for (int i = 2; i < 18; i++)
        {
            Vector3 bezierPoint = VectorLine.GetBezierPoint3D(ref m_shellPathInfos.PositionStart, ref m_shellPathInfos.AnchorStart, ref m_shellPathInfos.PositionEnd, ref m_shellPathInfos.AnchorEnd, i / 18.0f);

            GameObject lineBullet = GameObjectExtension.Instantiate("Feedbacks/ShootLine", bezierPoint, Quaternion.identity);
        }


        int stepDivider = (int)distance;

        this.ThrowBullet();
    }

    public override void ShowWarning()
    {
        WarningObject.GetComponentInChildren<SpriteAnimable>().PlayAnimation("Shoot");
    }

    /// <summary>
    /// Does nothing without a target position, though Shoot has already spawned its arc markers.
    /// The pooled shell starts at height 1.1 over the turret, follows the same path, aims at the
    /// target position and takes damage from team information; lifetime is horizontal marker
    /// distance over 45, so 30 units gives about 0.67 s.
    /// </summary>
    void ThrowBullet()
    {
        if (m_lastTargetPosition == null)
        {
            return;
        }
        Vector3 dirTurretTarget = m_warningObject.transform.position - Position;
        dirTurretTarget.y = 0;
        float distance = dirTurretTarget.magnitude;

        dirTurretTarget.Normalize();

        Vector3 initPosition = Position;
        initPosition.y = 1;

        GameObject bullet = PoolManager.Spawn(Resources.Load("Soldiers/Shell1") as GameObject);
        bullet.transform.position = initPosition + new Vector3(0, 0.1f, 0);
        bullet.SetActive(true);
        bullet.GetComponentInChildren<Renderer>().enabled = true;
        bullet.GetComponent<Shell>().Target = m_lastTargetPosition.Value;
        bullet.GetComponent<Shell>().Damage = TeamInformation.ShootDamage;
        bullet.GetComponent<Shell>().AreaDamage = TeamInformation.ShootAreaDamage;

        float distancePerSecond = 45;
        bullet.GetComponent<Shell>().PathInfos = m_shellPathInfos;
        bullet.GetComponent<Shell>().LifeTime = distance/distancePerSecond;
        bullet.GetComponent<Shell>().Initialize();
        bullet.GetOrAddComponent<MacroItemInformation>().MacroTileIndex = Squad.MacroItemInformations.MacroTileIndex;

        // Clearing Target makes the next unthrottled FindTarget run a full search, and ShootTimer
        // restarts at the shoot rate.
        Target = null;
        ShootTimer = TeamInformation.ShootRate;
    }


    /// <summary>
    /// Throttled by TimeNextTargetCheck. Keeps the current target while it is a leader or alive and
    /// still within ShootRange on the ground plane; otherwise picks the nearest unit in range from
    /// all given squads, comparing squared distances, so range 30 means below 900.
    /// </summary>
    public override void FindTarget(List<Squad> squadsInRange)
    {

        if (TimeNextTargetCheck > Time.time)
        {
            return;
        }
        Vector3 dirMyTarget;

        if (Target != null)
        {
            if(Target.IsLeader || !Target.IsDead )
            {
                dirMyTarget = Target.Position- Position;
                dirMyTarget.y = 0;
                
                if (dirMyTarget.sqrMagnitude < TeamInformation.ShootRange * TeamInformation.ShootRange )
                {
                    return;
                }
            }
        }

        m_unitsToShoot.Clear();
        for (int i = 0; i < squadsInRange.Count; i++)
        {
            m_unitsToShoot.AddRange(squadsInRange[i].Units);
        }

        Target = null;
        Vector3 dirTurretTarget = Vector3.zero;
        Vector3 dirTurretNewTarget = Vector3.zero;
        float sqrDistanceOldTarget = float.MaxValue;
        for (int i = 0; i < m_unitsToShoot.Count; i++)
        {
            Unit potentialTarget = m_unitsToShoot[i];

            if (potentialTarget == null)
            {
                continue;
            }

            dirTurretTarget = potentialTarget.Position - Position;
            dirTurretTarget.y = 0;

            float magnitudeMeters = dirTurretTarget.sqrMagnitude;
            // Strict less-than keeps the earlier unit when distances are equal.
            if (magnitudeMeters < TeamInformation.ShootRange * TeamInformation.ShootRange && magnitudeMeters < sqrDistanceOldTarget)
            {
                sqrDistanceOldTarget = magnitudeMeters;
                dirTurretNewTarget = dirTurretTarget;
                Target = potentialTarget;
            }
        }

        // Next search in 0.1 s; a blocked line of sight below pushes it to 0.3 s.
        TimeNextTargetCheck = Time.time + 0.1f;

        if (Target != null)
        {
            // Horizontal ray from the turret toward the chosen unit, as long as its distance,
            // against the Not Walkable layer; any hit drops the target without trying the next
            // nearest.
            Ray ray = new Ray(Position, dirTurretNewTarget);
            if (Physics.Raycast(ray, Mathf.Sqrt(sqrDistanceOldTarget), 1 << LayerMask.NameToLayer("Not Walkable")))
            {
                Target = null;
                TimeNextTargetCheck = Time.time + 0.3f;
            }
        }
    }

    /// <summary>
    /// Paints base, head and cannon through the shader's _MyColor and _TheirColor properties with
    /// the player and enemy colors.
    /// </summary>
    protected void SetMaterialColor()
    {
        MTurret.Base.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        MTurret.Base.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        MTurret.Turret.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        MTurret.Turret.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);

        MTurret.Canon.renderer.material.SetColor("_MyColor", GameTools.PlayerColor);
        MTurret.Canon.renderer.material.SetColor("_TheirColor", GameTools.EnemyColor);
    }

    /// <summary>
    /// Same as SetMaterialColor, but the enemy color's alpha is the remaining life fraction, e.g.
    /// 0.5 at half life.
    /// </summary>
    protected void SetPaintingPercent(float remainingLifePercent)
    {
        Color myC = GameTools.PlayerColor;
        Color theirC = GameTools.EnemyColor;

        theirC.a = remainingLifePercent;

        MTurret.Base.renderer.material.SetColor("_MyColor", myC);
        MTurret.Base.renderer.material.SetColor("_TheirColor", theirC);

        MTurret.Turret.renderer.material.SetColor("_MyColor", myC);
        MTurret.Turret.renderer.material.SetColor("_TheirColor", theirC);

        MTurret.Canon.renderer.material.SetColor("_MyColor", myC);
        MTurret.Canon.renderer.material.SetColor("_TheirColor", theirC);
    }

    /// <summary>
    /// Float casts avoid integer division, so 120 life of 400 gives 0.3; a Hit animation is added
    /// only when none is already present.
    /// </summary>
    protected override void InternalHit()
    {
        float remainingLifePercent = (float)Life / (float)MTurret.InitialLife;
        SetPaintingPercent(remainingLifePercent);

        if (GetAnimation<UnitAnimationHit>() == null)
        {
            Animations.Add(new UnitAnimationHit("Hit"));
        }
    }

    /// <summary>
    /// Disables the turret for cooldown seconds: state Disabled with a reset AI tree, cork shown,
    /// fade-out started, and ShootTimer pushed back by the cooldown (1 s left plus 4 becomes 5) on
    /// top of Shoot's own cork check.
    /// </summary>
    public void OnCorkEnabled(float cooldown)
    {
        State = "Disabled";
        Squad.AITree.Reset();

        MTurret.Cork.gameObject.SetActive(true);

        m_targetFadeTimer = _targetFadeDuration;
        m_corkTimer = cooldown;
        ShootTimer += cooldown;
    }
}
