/// <summary>
/// A flying mercenary that, alongside the base unit's normal targeting and firing, hunts geyser
/// objects and disableable dalle traps close to it. Setup waits for the first update that finds
/// terrainsParent: it collects the geysers, copies the dalle list and spawns a ground shadow. While
/// idle, each update bobs the sprite in the air and checks ranges. A target in range starts an
/// invulnerable action: the unit rises, then two coroutines on CommonLoader.Instance fire an
/// anti-geyser bullet and an anti-dalle bullet. Those coroutines set the shared state to ShootDone,
/// after which the update ends the action and the extra height eases back down.
/// </summary>
public class MercenaryUFOZ : Mercenary {
    public MercenaryUFOZInfos Infos;

    private UnityEngine.Camera m_mainCamera;
    private float m_zoomInit;

    /// <summary>
    /// Stays false until InitializeMercenary finds terrainsParent, so every update retries
    /// initialization until then.
    /// </summary>
    private bool m_initialized;

    /// <summary>
    /// Geyser picked for the next anti-geyser shot. GetBombsInRange keeps it once it is set, and
    /// ShootEnumerator clears it whether it fires or not.
    /// </summary>
    private UnityEngine.GameObject m_geysersToDestroy;
    /// <summary>
    /// Geysers found under terrainsParent at initialization. Destroyed ones read as null and are
    /// skipped.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> m_geysers;

    /// <summary>
    /// Nearest qualifying dalle chosen by GetDallesInRange. ShootEnumeratorDalle clears it whether
    /// it fires or not.
    /// </summary>
    private DalleTrapFieldBehavior m_dallesToDestroy;
    /// <summary>
    /// Copy of DalleTrapFieldBehavior.DalleList taken at initialization, so dalles added to that
    /// list later are not scanned.
    /// </summary>
    private System.Collections.Generic.List<DalleTrapFieldBehavior> m_dalles;

    private bool m_isDemining = false;
    /// <summary>
    /// Has two roles. During an action it climbs from 0 at 5 per second, and firing starts once it
    /// passes 0.5 (about 0.1 s). When idle it starts at 0.5 after EndDemining and decays at 0.5 per
    /// second, adding 3 * timer / 0.5 to the height: 3 units, fading out over about one second.
    /// </summary>
    private float m_deminingTimer = 0.0f;

    private bool m_isRiveting = false;
    /// <summary>
    /// Climbs and decays like m_deminingTimer, but it only gates the extra sprite bob in the action
    /// branch and never triggers firing.
    /// </summary>
    private float m_rivetingTimer = 0.0f;

    /// <summary>
    /// Geysers already shot at. BombInRange and GetBombsInRange skip them, and nothing here removes
    /// entries.
    /// </summary>
    private System.Collections.Generic.List<UnityEngine.GameObject> m_targetedBombs = new System.Collections.Generic.List<UnityEngine.GameObject>();

    /// <summary>
    /// None until the coroutines start, Shooting while they run, and ShootDone once either one
    /// finishes. StartDemining and StartRiveting reset it to None.
    /// </summary>
    private enum AntiMineState {
        None,
        Shooting,
        ShootDone
    }

    private AntiMineState m_state = AntiMineState.None;

    /// <summary>
    /// Drives the hover bob sin(t * PI) * 0.5, which repeats every 2 s with an amplitude of 0.5
    /// units.
    /// </summary>
    private float m_flyingTimer = 0.0f;
    private UnityEngine.GameObject m_shadow;

    /// <summary>
    /// Height that UpdateY eases m_currentY toward; the result is written into DrawingOffset.y.
    /// </summary>
    private float m_targetY;
    private float m_currentY;
    private float m_ySpeed = 5.0f;

    private UnityEngine.GameObject m_preparingShoot;

    /// <summary>
    /// Anti-dalle bullets fired and not yet destroyed, kept below Infos.MissileLimitCount.
    /// ShootEnumeratorDalle creates the list on first use.
    /// </summary>
    private System.Collections.Generic.List<BulletAntiDalle> m_livingMissils;

    public override int GetInitialLife() {
        return this.Infos.Life;
    }

    /// <summary>
    /// Returns without setting m_initialized when terrainsParent is absent, so the next update
    /// tries again. Geysers are recognised by a ScriptBehavior whose script asset is named
    /// GeyserIA.
    /// </summary>
    private void InitializeMercenary() {
        this.m_moveAnimationEnabled = false;
        UnityEngine.GameObject terrainsParent = UnityEngine.GameObject.Find("terrainsParent");
        if (terrainsParent == null) {
            return;
        }

        this.m_initialized = true;
        this.m_mainCamera = UnityEngine.GameObject.Find("Main Camera").GetComponent<UnityEngine.Camera>();
        this.m_zoomInit = 15.0f;

        this.m_geysers = new System.Collections.Generic.List<UnityEngine.GameObject>();
        foreach (ScriptBehavior behavior in terrainsParent.GetComponentsInChildren<ScriptBehavior>()) {
            if (behavior.ScriptAsset != null && behavior.ScriptAsset.name == "GeyserIA") {
                this.m_geysers.Add(behavior.gameObject);
            }
        }

        this.m_dalles = new System.Collections.Generic.List<DalleTrapFieldBehavior>(DalleTrapFieldBehavior.DalleList);
        this.m_shadow = GameObjectExtension.Instantiate("ShadowCircle", this.Position, UnityEngine.Quaternion.Euler(30, 45, 0));
    }

    /// <summary>
    /// No new targets are picked while demining or riveting. Shoot below suppresses normal fire in
    /// the same way.
    /// </summary>
    public override void FindTarget(System.Collections.Generic.List<Squad> squadsInRange) {
        if (this.m_isDemining || this.m_isRiveting) {
            return;
        }

        base.FindTarget(squadsInRange);
    }

    public override void Shoot() {
        if (this.m_isDemining || this.m_isRiveting) {
            return;
        }

        base.Shoot();
    }

    /// <summary>
    /// Resetting m_state to None lets UpdateInternal launch the coroutines once the timer passes
    /// 0.5.
    /// </summary>
    private void StartDemining() {
        this.m_isDemining = true;
        this.m_deminingTimer = 0.0f;
        this.m_flyingTimer = 0.0f;
        this.m_state = AntiMineState.None;
        this.Invulnerable = true;
    }

    /// <summary>
    /// Also makes the unit unfocusable. It leaves m_deminingTimer untouched, and that timer must
    /// still pass 0.5 before firing starts.
    /// </summary>
    private void StartRiveting() {
        this.m_isRiveting = true;
        this.m_rivetingTimer = 0.0f;
        this.m_flyingTimer = 0.0f;
        this.m_state = AntiMineState.None;
        this.Invulnerable = true;
        this.Focusable = false;
    }

    /// <summary>
    /// Setting the timer to 0.5 rather than 0 makes the idle branch start 3 units higher and settle
    /// down, instead of dropping at once.
    /// </summary>
    private void EndDemining() {
        this.Invulnerable = false;
        this.m_deminingTimer = 0.5f;
        this.m_isDemining = false;
    }

    private void EndRiveting() {
        this.Invulnerable = false;
        this.Focusable = true;
        this.m_rivetingTimer = 0.5f;
        this.m_isRiveting = false;
    }

    public override bool UpdateInternal(bool stopMove) {
        if (!this.m_initialized) {
            this.InitializeMercenary();
            return base.UpdateInternal(stopMove);
        }
        if (this.IsDead) {
            return base.UpdateInternal(stopMove);
        }

        // Runs in both branches. Outside Shooting, the action branch advances it a second time
        // each frame.
        this.m_flyingTimer += UnityEngine.Time.deltaTime;
        if (!this.m_isDemining && !this.m_isRiveting) {
            // Timers decay at half speed, and only while no coroutine is shooting. From 0.5 they
            // reach 0 in about one second.
            if (this.m_deminingTimer > 0.0f && this.m_state != AntiMineState.Shooting) {
                this.m_deminingTimer -= UnityEngine.Time.deltaTime * 0.5f;
            }
            if (this.m_rivetingTimer > 0.0f && this.m_state != AntiMineState.Shooting) {
                this.m_rivetingTimer -= UnityEngine.Time.deltaTime * 0.5f;
            }

            // Bob plus configured height plus the post-action lift. Right after EndDemining that
            // lift is 3 * 0.5 / 0.5 = 3, which matches the peak of the action arc.
            this.m_targetY =
                UnityEngine.Mathf.Sin(this.m_flyingTimer * UnityEngine.Mathf.PI) * 0.5f
                + this.Infos.HeightFromGround
                + 3.0f * this.m_deminingTimer / 0.5f;
            this.UpdateY();

            // The geyser and dalle checks are independent, so both actions can start in the same
            // frame. The shadow fades to 0.33 alpha while the unit acts.
            if (this.BombInRange()) {
                this.GetBombsInRange();
                this.StartDemining();

                TweenAlpha.Begin(this.m_shadow, 0.23f, 0.33f);
            }
            if (this.DalleInRange()) {
                this.GetDallesInRange();
                this.StartRiveting();

                TweenAlpha.Begin(this.m_shadow, 0.23f, 0.33f);
            }

            return base.UpdateInternal(stopMove);
        }

        //Mine handling when the mercenary is above mines
        this.GetBombsInRange();
        // As the timer goes from 0 to 0.5, the sin term rises from 0 to its peak of 3 units above
        // hover height.
        this.m_targetY = UnityEngine.Mathf.Sin(this.m_deminingTimer * UnityEngine.Mathf.PI) * 3.0f + this.Infos.HeightFromGround + UnityEngine.Mathf.Sin(this.m_flyingTimer * UnityEngine.Mathf.PI) * 0.5f;
        this.UpdateY();

        UnityEngine.Vector3 up = UnityEngine.Vector3.up * 0.0f;
        // The extra sprite bob applies only while both timers are above 0.4.
        if (this.m_deminingTimer > 0.4f && this.m_rivetingTimer > 0.4f) {
            if (this.m_state != AntiMineState.Shooting) {
                this.m_flyingTimer += UnityEngine.Time.deltaTime;
            }
            up = UnityEngine.Vector3.up * UnityEngine.Mathf.Sin(this.m_flyingTimer * UnityEngine.Mathf.PI) * 0.5f;
        }

        this.Sprite.SetPosition(this.Position + this.DrawingOffset + up, false);

        // Either coroutine can set ShootDone. ShootEnumeratorDalle does so before its first yield
        // when it has no dalle.
        if (this.m_deminingTimer > 0.5f && this.m_state == AntiMineState.None) {
            this.m_state = AntiMineState.Shooting;
            CommonLoader.Instance.StartCoroutine(this.ShootEnumerator());
            CommonLoader.Instance.StartCoroutine(this.ShootEnumeratorDalle());
        } else if (this.m_state != AntiMineState.Shooting) {
            this.m_deminingTimer += UnityEngine.Time.deltaTime * 5.0f;
            this.m_rivetingTimer += UnityEngine.Time.deltaTime * 5.0f;

            if (this.m_state == AntiMineState.ShootDone) {
                this.EndDemining();
                this.EndRiveting();
            }
        }

        return base.UpdateInternal(stopMove);
    }

    /// <summary>
    /// Speed is 10 per unit of gap, clamped to 5..15. A gap of 3 moves at 15 (0.3 per frame at 0.02
    /// s) and a gap of 0.2 moves at 5. Within one step it snaps to the target, so it never
    /// overshoots.
    /// </summary>
    private void UpdateY() {
        float difference = this.m_targetY - this.m_currentY;

        this.m_ySpeed = UnityEngine.Mathf.Clamp(UnityEngine.Mathf.Abs(difference * 10.0f), 5.0f, 15.0f);


        float step = this.m_ySpeed * UnityEngine.Time.deltaTime;
        if (UnityEngine.Mathf.Abs(difference) > UnityEngine.Mathf.Abs(step)) {
            this.m_currentY += UnityEngine.Mathf.Sign(difference) * step;
        } else {
            this.m_currentY = this.m_targetY;
        }

        this.DrawingOffset = new UnityEngine.Vector3(this.DrawingOffset.x, this.m_currentY, this.DrawingOffset.z);
    }

    /// <summary>
    /// Pins the shadow under the unit at a fixed height of 0.5, ignoring the flying offset.
    /// </summary>
    public override void LateUpdate() {
        if (this.m_shadow != null) {
            this.m_shadow.transform.position = new UnityEngine.Vector3(this.Position.x, 0.5f, this.Position.z);
        }
    }

    /// <summary>
    /// Fires one anti-dalle bullet unless there is no target or MissileLimitCount bullets are
    /// alive. Every exit path ends in ResetLineSquad.
    /// </summary>
    private System.Collections.IEnumerator ShootEnumeratorDalle() {
        if (this.m_livingMissils == null){
            this.m_livingMissils = new System.Collections.Generic.List<BulletAntiDalle>();
        }

        // Destroyed bullets compare equal to null, so they are pruned first. Iterating backwards
        // keeps RemoveAt from skipping entries.
        if (this.m_livingMissils.Count > 0) {
            for (int i = this.m_livingMissils.Count - 1; i >= 0; --i) {
                BulletAntiDalle trem = this.m_livingMissils[i];
                if (trem == null) {
                    this.m_livingMissils.RemoveAt(i);
                }
            }
        }

        if (this.m_dallesToDestroy == null || (this.m_livingMissils.Count >= this.Infos.MissileLimitCount)) {
            this.ResetLineSquad();
            yield break;
        }

        // Distance is checked again because the unit may have moved since the dalle was selected.
        if ((this.m_dallesToDestroy.transform.position - this.Position).sqrMagnitude < this.Infos.DalleDetectionRange * this.Infos.DalleDetectionRange) {
            // This boost lasts until ResetLineSquad restores 1.
            this.m_speedBoost = this.Infos.SpeedAction;

            this.m_dallesToDestroy.DisableSelf();
            AudioController.Play("Fight_Merc_AntiDalle_Caster_Rnd");
            AudioController.Play("Gui_Click_Gen");


            this.Animations.Add(new UnitAnimationExpulse(Constants.TibAnimExpulseName, 0.20f, 0.60f, 10.0f));
            // The dalle is disabled at once, but the bullet only spawns 0.16 s later, after the
            // animation starts.
            yield return new UnityEngine.WaitForSeconds(0.16f);
            DailyQuestSingleton.Instance.PushDailyQuest(DailyQuestSingleton.DestroyTrap, 1);
            AudioController.Play("Fight_Merc_AntiDalle_Shoot_Rnd");
            this.LookDirection.Normalize();
            // Spawned 2 units ahead along the look direction, at the current flying height, and
            // sent straight down.
            UnityEngine.GameObject shootBullet = GameObjectExtension.Instantiate("Soldiers/BulletAntiDalle", this.Position + (this.LookDirection * 2.0f) + new UnityEngine.Vector3(0, this.m_currentY, 0), UnityEngine.Quaternion.identity);
            BulletAntiDalle bullet = shootBullet.GetComponent<BulletAntiDalle>();
            this.m_livingMissils.Add(shootBullet.GetComponent<BulletAntiDalle>());
            bullet.Target = this.m_dallesToDestroy;
            bullet.InitialDirection = new UnityEngine.Vector3(0, -1.0f, 0);

            this.ShootTimer = this.TeamInformation.ShootRate;
            this.m_dallesToDestroy = null;
        
        } else {
            UnityEngine.Debug.Log("too far");
            this.m_dallesToDestroy = null;
        }
        this.ResetLineSquad();
    }

    /// <summary>
    /// Fires one anti-geyser bullet. With no geyser it exits without touching m_state, leaving
    /// ShootDone to the dalle coroutine.
    /// </summary>
    private System.Collections.IEnumerator ShootEnumerator() {
        if (this.m_geysersToDestroy == null) {
            yield break;
        }

        AudioController.Play("Fight_Merc_AntiGeysers_Caster_Rnd");

        if ((this.m_geysersToDestroy.transform.position - this.Position).sqrMagnitude < this.Infos.MineDetectionRange * this.Infos.MineDetectionRange) {
            this.m_preparingShoot = GameObjectExtension.Instantiate("Soldiers/BulletAntiGeyser", this.Position + this.DrawingOffset, UnityEngine.Quaternion.identity);
            this.m_preparingShoot.GetComponent<BulletAntiGeyser>().Owner = this;
            this.m_preparingShoot.GetComponent<BulletAntiGeyser>().TargetGeyser = this.m_geysersToDestroy;
            // Recording the geyser keeps it from being selected again.
            this.m_targetedBombs.Add(this.m_geysersToDestroy);
            this.m_geysersToDestroy = null;
            // Keeps the Shooting state for 0.7 s in total before the action may end.
            yield return new UnityEngine.WaitForSeconds(0.2f);
            yield return new UnityEngine.WaitForSeconds(0.5f);
        } else {
            UnityEngine.Debug.Log("too far");
            this.m_geysersToDestroy = null;
        }

        this.m_state = AntiMineState.ShootDone;
        TweenAlpha.Begin(this.m_shadow, 0.3f, 1.0f);
    }

    /// <summary>
    /// Marks the action done, fades the shadow back to full alpha and drops the speed boost.
    /// </summary>
    private void ResetLineSquad() {
        this.m_state = AntiMineState.ShootDone;
        TweenAlpha.Begin(this.m_shadow, 0.3f, 1.0f);
        this.m_speedBoost = 1f;
    }

    /// <summary>
    /// True when a non-null, disableable dalle lies within DalleDetectionRange and the squad's
    /// center of mass is within MaxAreaEffectLength of this unit. Squared lengths avoid square
    /// roots.
    /// </summary>
    private bool DalleInRange() {
        foreach (DalleTrapFieldBehavior dalle in this.m_dalles) {
            if (dalle == null || !dalle.Disableable) {
                continue;
            }

            UnityEngine.Vector3 antiMinePosition = dalle.transform.position - this.Position;
            if (antiMinePosition.sqrMagnitude < this.Infos.DalleDetectionRange * this.Infos.DalleDetectionRange) {
                if ((this.Squad.CenterOfMass - this.Position).sqrMagnitude < this.Infos.MaxAreaEffectLength * this.Infos.MaxAreaEffectLength) {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Uses the same tests as DalleInRange and keeps the nearest dalle by squared distance. When
    /// nothing qualifies, m_dallesToDestroy keeps its previous value.
    /// </summary>
    private void GetDallesInRange() {
        float maxDistance = float.MaxValue;
        foreach (DalleTrapFieldBehavior dalle in this.m_dalles) {
            if (dalle == null || !dalle.Disableable) {
                continue;
            }

            float distance;
            UnityEngine.Vector3 antiDallePosition = dalle.transform.position - this.Position;
            distance = antiDallePosition.sqrMagnitude;

            if (distance < this.Infos.DalleDetectionRange * this.Infos.DalleDetectionRange) {
                if ((this.Squad.CenterOfMass - this.Position).sqrMagnitude < this.Infos.MaxAreaEffectLength * this.Infos.MaxAreaEffectLength) {
                    if (distance < maxDistance) {
                        this.m_dallesToDestroy = dalle;
                        maxDistance = distance;
                    }
                }
            }
        }
    }

    /// <summary>
    /// True when any non-null geyser not yet shot at lies within MineDetectionRange.
    /// </summary>
    private bool BombInRange() {
        foreach (UnityEngine.GameObject geyser in this.m_geysers) {
            if (geyser == null || this.m_targetedBombs.Contains(geyser)) {
                continue;
            }

            UnityEngine.Vector3 antiMinePosition = geyser.transform.position - this.Position;
            if (antiMinePosition.sqrMagnitude < this.Infos.MineDetectionRange * this.Infos.MineDetectionRange) {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Takes the first matching geyser in list order, not the nearest, and changes nothing while a
    /// geyser is already selected.
    /// </summary>
    private void GetBombsInRange() {
        foreach (UnityEngine.GameObject geyser in this.m_geysers) {
            if (geyser == null || this.m_geysersToDestroy != null || this.m_targetedBombs.Contains(geyser)) {
                continue;
            }

            UnityEngine.Vector3 antiMinePosition = geyser.transform.position - this.Position;
            if (antiMinePosition.sqrMagnitude < this.Infos.MineDetectionRange * this.Infos.MineDetectionRange) {
                this.m_geysersToDestroy = geyser;
                break;
            }
        }
    }

    /// <summary>
    /// Hides the shadow on death; ReviveCallBack shows it again.
    /// </summary>
    protected override void InternalKill() {
        this.m_shadow.SetActive(false);
        base.InternalKill();
    }

    public override void ReviveCallBack() {
        this.m_shadow.SetActive(true);
        base.ReviveCallBack();
    }
}
