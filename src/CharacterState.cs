/*
 * Moves a racing character in 2D every frame and keeps its copies on each client in step over
 * Photon. LateUpdate does the work each frame. It counts down the invincibility and death timers
 * and slides a dead character toward its respawn point. Otherwise it either runs
 * RegularPhysicsUpdate locally or applies the move that UpdateState worked out from the latest
 * network snapshot. After the finish trigger, syncing stops and the character runs, then hops,
 * onto its podium spot. The AttackCharacter and SlowCharacter overloads filter hits by life state,
 * invincibility and finish, then send RPCs such as KillCharacter and GetOffMount to all clients.
 */
using UnityEngine;

public class CharacterState : Photon.MonoBehaviour {
    /// <summary>
    /// Base horizontal speed cap, before speed modifiers scale it. It is also the plain cap for the
    /// run to the podium, and SetTopSpeedAndAcceleration can replace it.
    /// </summary>
    public float topSpeed = 20f;
    public float topAcceleration = 10f;

    /// <summary>
    /// Horizontal acceleration per second. RegularPhysicsUpdate multiplies it by a rate taken from
    /// the speed modifiers.
    /// </summary>
    protected float horizontalAcceleration = 16f;
    protected float groundedGravityConstant = -8f;
    /// <summary>
    /// Floor for falling speed. Grounded characters that are not rising get half of it (-20) as a
    /// steady downward velocity.
    /// </summary>
    protected float maximumDownwardVelocity = -40f;
    protected float airborneGravityAcceleration = -107f;
    
    protected float respawnInitialSpeed = 2.5f;
    protected float jumpImpulseVelocity = 34;
    protected float doubleJumpImpulseVelocity = 26;
    /// <summary>
    /// Vertical velocity given to a rising character that touches a ceiling, so it starts falling
    /// at once.
    /// </summary>
    protected float ceilingDeflectionSpeed = -2.5f;

    /// <summary>
    /// Bounds that AttackCharacter(Vector2...) clamps every weapon, mount or hazard respawn time
    /// into. The FallHazard path skips this clamp.
    /// </summary>
    protected float respawnTimeMax = 3.0f;
    protected float respawnTimeMin = 0.8f;
    protected float invincibilityAfterDeath = 1.5f;
    /// <summary>
    /// While the item button is held, these replace the modifier totals. A boost of -3 divides top
    /// speed by 4 (20 becomes 5).
    /// </summary>
    protected float itemButtonHeldSpeed = -3f;
    protected float itemButtonHeldAcceleration = -2f;

    public Vector2 velocity = Vector2.zero;
    /// <summary>
    /// Copied from velocity at the very end of LateUpdate.
    /// </summary>
    public Vector2 velocityLastFrame = Vector2.zero;

    /// <summary>
    /// Capsule sizes that GetOnMount and GetOffMount swap into the CharacterController.
    /// </summary>
    protected float characterHeight = 3.0f;
    protected float characterRadius = 1.0f;
    protected float mountHeight = 4.5f;
    protected float mountRadius = 1.5f;

    /// <summary>
    /// Depth captured in Awake and put back after every Move, so collisions never push the
    /// character off its plane.
    /// </summary>
    protected float characterZ;

    protected Vector3 respawnPosition = Vector3.zero;
    protected Vector3 deathPosition = Vector3.zero;
    /// <summary>
    /// Full length of the current death. It is the divisor for the respawn slide in LateUpdate.
    /// </summary>
    protected float deathTime;

    /// <summary>
    /// Cleared when grounded and when killed; DoJump sets it on the second jump.
    /// </summary>
    protected bool hasDoubleJumped;
    protected bool hasJumpedThisFrame;

    public CharacterDirector characterDirector { get; private set; }
    public CharacterController characterController { get; private set; }
    public CharacterSpeedModifier speedModifier { get; private set; }
    public CharacterLife characterLife { get; private set; }
    public float invincibilityTimer { get; private set; }
    public float deathTimer { get; private set; }
    public bool isMyCharacter { get; private set; }

    public Vector3 podiumFinishPosition { get; private set; }
    public int characterFinishPosition { get; private set; }
    public bool hasCrossedFinishLine { get; private set; }

    protected float statsVariance = 5;

    /// <summary>
    /// Set through SetCharacterSlowedFromButton. Only the local simulation reads it; the path for
    /// network snapshots passes false.
    /// </summary>
    protected bool isSlowedFromItemButton = false;

    protected SoundEnum[] deathSounds = new SoundEnum[]{SoundEnum.CharacterHit1, SoundEnum.CharacterHit2, SoundEnum.CharacterHit3};

    /// <summary>
    /// Guard so DoPodiumFinalization forwards to the director only once.
    /// </summary>
    private bool finalziedPodiumStuff;

    /// <summary>
    /// Set by UpdateState and consumed by the next LateUpdate, which then replays the synced move
    /// instead of simulating.
    /// </summary>
    private bool receivedSyncThisFrame;
    private Vector3 syncedCharacterMoveVector;
    /// <summary>
    /// Jump flags that come out of the snapshot simulation; LateUpdate copies them back into
    /// hasJumpedThisFrame and hasDoubleJumped.
    /// </summary>
    private bool syncbool1;
    private bool syncbool2;
    private Vector2 syncedVelocity = Vector2.zero;
    /// <summary>
    /// Snapshot position that the synced move starts from. Only the last snapshot before a frame is
    /// kept.
    /// </summary>
    private Vector3 syncedMoveFromPosition = Vector3.zero;
    /// <summary>
    /// -1 means no snapshot has arrived yet. Otherwise it holds the newest timestamp seen, so older
    /// snapshots are dropped.
    /// </summary>
    protected double lastServerMessageTime = -1d;

    private void Awake() {
        characterController = GetComponent<CharacterController>();
        characterDirector = GetComponent<CharacterDirector>();
        speedModifier = GetComponent<CharacterSpeedModifier>();
        // True only on the client whose player owns this photonView.
        if( photonView.owner == PhotonNetwork.player )
            isMyCharacter = true;
        else
            isMyCharacter = false;
        characterLife = CharacterLife.Alive;
        invincibilityTimer = 0f;
        deathTimer = 0f;
        characterFinishPosition = 0;
        // Placeholder far to the right (10000 on each axis) until SetFinishingPosition gives the
        // real podium spot.
        podiumFinishPosition = Vector3.one * 10000;
        hasCrossedFinishLine = false;
        characterZ = transform.position.z;
    }

    private void OnDestroy() {
        characterDirector = null;
        characterController = null;
        speedModifier = null;
    }

    private void LateUpdate() {
      RaceState rs = RaceController.instance.currentRaceState;
      if (invincibilityTimer > 0)
        invincibilityTimer -= Time.deltaTime;

      // The death timer is still running but something revived the character, such as ForceRevive
      // at the finish. The respawn is cut short and the post-death invincibility is granted right
      // away.
      if (deathTimer > 0 && characterLife != CharacterLife.Dead ) {
        deathTimer = 0;
        invincibilityTimer = invincibilityAfterDeath;
      }

      if (deathTimer > 0) {
        deathTimer -= Time.deltaTime;
        // Linear slide from death point to respawn point by elapsed fraction. With deathTime 2 and
        // deathTimer 0.5, the fraction is 1.5/2 = 0.75 of the way.
        transform.position = deathPosition + (respawnPosition - deathPosition) * ((deathTime - deathTimer) / deathTime);
        
        // The respawn completes only on the frame the timer runs out while the character is still
        // Dead. Then the respawn delegate fires and, for the local player, the camera and pointer
        // are restored.
        if (deathTimer <= 0 && characterLife == CharacterLife.Dead ) {
          characterLife = CharacterLife.Alive;
          invincibilityTimer = invincibilityAfterDeath;
                    if (characterDirector.characterRespawnDelegate != null) 
            characterDirector.characterRespawnDelegate(characterDirector);
        
                    if (isMyCharacter) {
            MainCameraScript.instance.SetCameraBackToTrackingCharacterAfterRespawn();
                        if (characterDirector.pointer != null)
              characterDirector.pointer.ShowPointer();
                    }
                }
            }

            // Physics runs only while Racing or PostRace and before the finish. A dead character's
            // velocity is zeroed so it starts again from rest.
            if (rs == RaceState.Racing || rs == RaceState.PostRace) {
                if (!hasCrossedFinishLine) {
                  if (characterLife != CharacterLife.Dead) {
                        if (!receivedSyncThisFrame) {
                          Vector3 characterMoveVector;
                          // Local path: one simulated step from the controller's own grounded
                          // state and this frame's deltaTime.
                          RegularPhysicsUpdate(characterController.isGrounded, isSlowedFromItemButton, null, velocityLastFrame, ref hasDoubleJumped, ref hasJumpedThisFrame, ref velocity, out characterMoveVector, Time.deltaTime);
                            characterController.Move(characterMoveVector);
                            Vector3 posi = transform.position;
                            posi.z = characterZ;
                            transform.position = posi;
                        } else {
                            // Synced path: clearing the flag first means the next frame simulates
                            // locally unless another snapshot arrives. The character is placed at
                            // the snapshot position and the precomputed move is applied through
                            // the controller so collisions still apply.
                            receivedSyncThisFrame = false;
                            transform.position = syncedMoveFromPosition;
                            characterController.Move(syncedCharacterMoveVector);
                            velocity = syncedVelocity;
                      Vector3 posi = transform.position;
                      posi.z = characterZ;
                      transform.position = posi;
                      hasJumpedThisFrame = syncbool1;
                      hasDoubleJumped = syncbool2;
                        }
                    } else {
                        velocity = Vector2.zero;
                    }
                }
            }

            // The finish run ignores race state and syncing. Gravity and acceleration are applied
            // directly, with topSpeed as the plain cap.
            if (hasCrossedFinishLine) {
              characterLife = CharacterLife.Alive;
              velocity.y += airborneGravityAcceleration * Time.deltaTime;
              velocity.x += horizontalAcceleration * Time.deltaTime;
                if (velocity.x > topSpeed) {
                  velocity.x = topSpeed;
                }
                if (velocity.y < maximumDownwardVelocity) {
                  velocity.y = maximumDownwardVelocity;
                }
                Vector3 vel = (Vector3)velocity * Time.deltaTime;
                // The next step would pass the podium's x, so the character snaps onto the podium
                // and finalizes.
                if (transform.position.x + vel.x > podiumFinishPosition.x) {
                  transform.position = podiumFinishPosition;
                  DoPodiumFinalization();
                } else if (transform.position.x < podiumFinishPosition.x - 10) {
                      podiumJumpFromPosition = transform.position;
                      characterController.Move(vel);
                } else if (characterFinishPosition != 4) {
                  float yDiff = podiumFinishPosition.y - podiumJumpFromPosition.y;
                  float alpha = (transform.position.x - podiumJumpFromPosition.x) / (podiumFinishPosition.x - podiumJumpFromPosition.x);
                  float parabola = 0.5f - alpha;
                  parabola *= parabola;
                  parabola = -parabola;
                  parabola += 0.25f;

                  vel = transform.position + vel;
                  vel.y = alpha * yDiff + podiumJumpFromPosition.y;
                  vel.y += parabola * 25;
                  // velocity.y is overwritten with this step's vertical displacement, so the
                  // gravity added above does not build up during the hop.
                  velocity.y = vel.y - transform.position.y;
                  characterController.Move(vel - transform.position);
                } else {
                  characterController.Move(vel);
                } 
            }

      velocityLastFrame = velocity;
    }

    /// <summary>
    /// Called every frame once the character is at the podium, so the flag keeps the director call
    /// to the first time.
    /// </summary>
    protected void DoPodiumFinalization() {
      if (!finalziedPodiumStuff) {
        finalziedPodiumStuff = true;
        characterDirector.DoPodiumFinalization();
      }
    }

    /// <summary>
    /// Last position recorded more than 10 units before the podium; the hop arc starts from it.
    /// </summary>
    protected Vector3 podiumJumpFromPosition;


    /// <summary>
    /// Only the first Finish trigger counts. It dismounts, fires the finish delegate, and revives
    /// with no invincibility, which makes LateUpdate cancel any pending respawn. Then it marks the
    /// finish and reports it to the race controller.
    /// </summary>
    private void OnTriggerEnter( Collider iCollider ) {
      if (iCollider.tag == "Finish" && !hasCrossedFinishLine) {
                if ( characterLife == CharacterLife.Mounted )
                    GetOffMount();

                if (characterDirector.characterFinishedRaceDelegate != null)
          characterDirector.characterFinishedRaceDelegate(this.characterDirector);

                ForceRevive(0);
                hasCrossedFinishLine = true;
        RaceController.instance.CrossFinishLine( photonView );
            }
    }
	
    /// <summary>
    /// The owner writes x,y position then velocity, and receivers read them in that same order.
    /// Nothing is sent or applied after the finish.
    /// </summary>
    void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
            if( hasCrossedFinishLine )
                return;

            if ( stream.isWriting) {
        
                // Z is dropped; each client puts back its own characterZ.
                Vector2 myPosition = new Vector2( transform.position.x, transform.position.y ); 
        
                stream.SendNext(myPosition);
                stream.SendNext(velocity);

            } else {

                Vector2 position = (Vector2)stream.ReceiveNext();
                Vector2 velocity = (Vector2)stream.ReceiveNext();

                UpdateState( position, velocity, info.timestamp, false );
        
            }
    }
        
    /// <summary>
    /// Turns a snapshot into a move for the next LateUpdate. It skips snapshots older than the
    /// newest seen or more than 0.5 s old. It then moves the character to the snapshot position for
    /// a moment, simulates one step to extrapolate for the lag, and puts the old position back.
    /// </summary>
    private void UpdateState( Vector2 position, Vector2 velocity, double timestamp, bool isJump ) {

      if (lastServerMessageTime == -1)
        lastServerMessageTime = timestamp;
      
      if (timestamp < lastServerMessageTime) // if first sync is late, not update
        return;
      else
        lastServerMessageTime = timestamp;


      Vector3 newPosition = new Vector3(position.x, position.y, 0);
      // Age of the snapshot on Photon's shared clock.
      float timeDiff = (float)(PhotonNetwork.time - timestamp);

      float maxDeltaTime = .5f;
      if (timeDiff > maxDeltaTime) {
        return;
      }
      
      // Saved so the character's visible position does not change until LateUpdate applies the
      // synced move.
      Vector3 oldPosition = transform.position;

      transform.position = newPosition;
      syncedMoveFromPosition = newPosition; //since we can support multiple updates between frames but only send one position

      Vector3 syncedMoveVector;
      bool doubleJumped = this.hasDoubleJumped;
      bool jumpedThisFrame = this.hasJumpedThisFrame;
      // For a jump, grounded is passed as false so the grounded branch cannot clear the jump flags
      // DoJump just set. The step lasts the message age plus one frame, capped at 0.15 s: 0.1 s
      // old at a 0.016 s frame gives 0.116, and 0.3 s old gives 0.15.
      RegularPhysicsUpdate(isJump ? false : characterController.isGrounded, false, null, velocity, ref doubleJumped, ref jumpedThisFrame, ref velocity, out syncedMoveVector, GetMaxDeltaTimeAllowed(timeDiff+Time.deltaTime));
      transform.position = oldPosition;


      this.receivedSyncThisFrame = true;
      syncedVelocity = velocity;
      syncedCharacterMoveVector = syncedMoveVector; //if the character gets an update between frames it will miss one frame but this shouldn't be a big deal
      syncbool1 = jumpedThisFrame;
      syncbool2 = doubleJumped;
        }

    /// <summary>
    /// Clamps a step length to at most 0.15 s so a laggy snapshot cannot extrapolate far.
    /// </summary>
    private float GetMaxDeltaTimeAllowed(float iDeltaTime) {
      float maxDeltaTime = iDeltaTime;

      float allowed = .15f;

      if (maxDeltaTime > allowed) {
        maxDeltaTime = allowed;
      }

      return maxDeltaTime;
    }
        
        
    /// <summary>
    /// One step of the character's physics that writes velocity and returns the displacement
    /// without moving anything. Speed modifiers set a scaled top speed, x accelerates or
    /// decelerates toward it, and gravity or a grounded downward velocity sets y. The ceiling check
    /// and the deceleration branch read the controller directly rather than the isGrounded
    /// argument.
    /// </summary>
    private void RegularPhysicsUpdate(bool isGrounded, bool isSlowedFromItemButton, CharacterSpeedModifier speedModifier, Vector2 velocityLastFrame, ref bool hasDoubleJumped, ref bool hasJumpedThisFrame, ref Vector2 velocity, out Vector3 characterMoveVector, float deltaTime) {
      if (isGrounded) {
        hasDoubleJumped = false;
        hasJumpedThisFrame = false;
      }
      
      // Rising into a ceiling flips vertical velocity to ceilingDeflectionSpeed.
      if ((characterController.collisionFlags & CollisionFlags.Above) != 0) {
        if (velocity.y > 0)
          velocity.y = ceilingDeflectionSpeed; //So you bounce off ceilings
      }
      
      float speedBoostFactor = this.topSpeed;
      float adjustedTopSpeed = speedBoostFactor;
      
      
      // Totals of the active modifiers on this component.
      float boostAmount = this.speedModifier.TotalBoostAmount;
      float accelerationRate = this.speedModifier.TotalAccelerationRate;
      
      if (isSlowedFromItemButton) {
        boostAmount = itemButtonHeldSpeed;
        accelerationRate = itemButtonHeldAcceleration;
      }
      
      // A positive boost multiplies top speed and a negative one divides it: boost 1 gives 20 * 2
      // = 40, and boost -1 gives 20 / 2 = 10.
      if (boostAmount >= 0) {
          adjustedTopSpeed = adjustedTopSpeed * (boostAmount + 1);
      } else {
          adjustedTopSpeed = adjustedTopSpeed / (Mathf.Abs(boostAmount) + 1);
      }
      
      // Below the cap, a rate r >= 0 becomes r + 1 (0 gives 1x, 1 gives 2x), and a negative r
      // becomes 1/(|r|+1). With the item button's -2 that is 16 * 1/3, about 5.3 units/s².
      if (velocity.x < adjustedTopSpeed) {
          if (accelerationRate >= 0)
              accelerationRate += 1;
          else
              accelerationRate = (1f / (Mathf.Abs(accelerationRate) + 1f));
          velocity.x += horizontalAcceleration * accelerationRate * deltaTime;
          if (velocity.x > adjustedTopSpeed)
              velocity.x = adjustedTopSpeed;

      } else if (velocity.x > adjustedTopSpeed) {
          if (accelerationRate >= 0)
              accelerationRate = -(1 / (accelerationRate + 1));
          else
              accelerationRate--;

          if (characterController.isGrounded)//as the character flies through the air it should slow down slower
                velocity.x += horizontalAcceleration * accelerationRate * deltaTime;
          else
              velocity.x += horizontalAcceleration * accelerationRate * deltaTime /2;

          if (velocity.x < adjustedTopSpeed)
              velocity.x = adjustedTopSpeed;     
          }

      // Horizontal velocity never goes negative, so the character never moves left by itself.
      if (velocity.x < 0)
          velocity.x = 0;

      // Airborne or rising, gravity of -107/s² applies, floored at -40. Grounded and not rising, y
      // is set to -20.
      if (!isGrounded || velocity.y > 0) {
        velocity.y += airborneGravityAcceleration * deltaTime;
        if (velocity.y < maximumDownwardVelocity) {
          velocity.y = maximumDownwardVelocity;
        }
        
      }
      else if(velocity.y <= 0)
        velocity.y = maximumDownwardVelocity/2;
      
      // Z stays zero; LateUpdate also puts back characterZ after moving.
      characterMoveVector = Vector3.zero;
      characterMoveVector.x = velocity.x * deltaTime;
      characterMoveVector.y = velocity.y * deltaTime;

        }

    /// <summary>
    /// Ignores null weapons and dead, invincible or finished targets. The damage factor combines
    /// weapon damage, the target's defense academy level, the attacker's ring stat for this weapon
    /// type and the target's defence ring. Slow weapons then either trigger a slowed reaction or
    /// add a Debuff speed modifier; other weapons kill with killTime * factor * multiplier.
    /// </summary>
    public void AttackCharacter( Weapon weapon, float multiplier = 1f ) {

            if (weapon == null || characterLife == CharacterLife.Dead || invincibilityTimer > 0 || hasCrossedFinishLine)
                return;

            
            weapon.ReportWeaponAttack(photonView.viewID);

      float offensiveRing = 0;

      // The attacker is looked up by the weapon owner's view id. With no director, the offensive
      // ring bonus stays 0.
      CharacterDirector ownerCharacterDirector = RaceController.instance.playerList[weapon.ownerViewID];
      if (ownerCharacterDirector != null)
            offensiveRing = ownerCharacterDirector.offensiveRingStats[(int)WeaponShopModel.instance.GetWeaponInfo(weapon.weaponID).weaponType];

            float damageMultiplier = CalculateDamageFactor(weapon.damage, characterDirector.characterRaceInfo.GetAcademyLevel(AcademyType.Defense), 
                                                           offensiveRing, 
                                                           characterDirector.characterRaceInfo.GetRingsStat(RingStatType.Defence));

            if (weapon.isSlowWeapon)
            {
                float slow = weapon.slowAmount * damageMultiplier * multiplier;

                if (weapon.slowedReactionID != SlowedReactionID.Default)
                {
                    SlowCharacter(weapon.slowedReactionID, transform.position, weapon.slowDuration);
                }
                else
                {
                    AddSpeedModifierRPC(ModifierType.Debuff, slow, weapon.deccelerationRate, weapon.slowDuration);
                }
            }
            else
            {
                // Broadcasts Photon event 197 carrying this view and the attacker's view id before
                // the kill is applied.
                PhotonNetwork.RaiseEvent(197, GHTool.BuildPhotonEventContent(photonView, weapon.ownerViewID), true, null);

                float time = weapon.killTime * damageMultiplier * multiplier;

                AttackCharacter(transform.position, time, weapon.reactionID, weapon.transform.position);
            }
        }

    /// <summary>
    /// Same flow as the weapon overload. The attacker's ring bonus is the last entry of the owner's
    /// offensiveRingStats, and the slow path adds a Mount-type modifier.
    /// </summary>
    public void AttackCharacter(Mount mount, float multiplier = 1f) {
            if (mount == null || characterLife == CharacterLife.Dead || invincibilityTimer > 0 || hasCrossedFinishLine )
                return;

            float offensiveRing = mount.ownerPlayer.offensiveRingStats[mount.ownerPlayer.offensiveRingStats.Length-1];
            float damageMultiplier = CalculateDamageFactor(mount.attackPower, characterDirector.characterRaceInfo.GetAcademyLevel(AcademyType.Defense), offensiveRing, characterDirector.characterRaceInfo.GetRingsStat(RingStatType.Defence));

            if( mount.mountDoesSlowAttack) {

                float slow = mount.mountSlowAttackAmount * damageMultiplier * multiplier;

                if (mount.slowedReactionID != SlowedReactionID.Default)
                {
                    SlowCharacter(mount.slowedReactionID, transform.position, mount.mountSlowAttackDuration);
                }
                else
                {
                    AddSpeedModifierRPC(ModifierType.Mount, slow, mount.mountSlowAttackDecceleration, mount.mountSlowAttackDuration);
                }

            } else {

                PhotonNetwork.RaiseEvent( 197, GHTool.BuildPhotonEventContent(photonView, mount.ownerPlayer.photonView.viewID ), true, null );
                
                float time = mount.mountKillTime * damageMultiplier * multiplier;

                AttackCharacter(transform.position, time, mount.reactionID, mount.transform.position);
            }
        }

    /// <summary>
    /// Hazards are not filtered by invincibility or finish here. A "Hazard" goes through
    /// AttackCharacter, which applies those filters and the clamp. A "FallHazard" dismounts and
    /// kills directly, with no filter and no clamp.
    /// </summary>
    public void AttackCharacter(Hazard hazard) 
    {
      if (hazard == null || characterLife == CharacterLife.Dead)
                return;

            // Respawn time scaled by the character's hazard reduction multiplier.
            float time = hazard.respawnTime * characterDirector.characterRaceInfo.GetHazardReductionMult();

      if( hazard.tag == "Hazard" )
      {
        AttackCharacter( hazard.respawnPosition.position, time, hazard.reactionID, hazard.transform.position );
      }
            else if( hazard.tag == "FallHazard" )
      {
        if( characterLife == CharacterLife.Mounted )
          photonView.RPC("GetOffMount", PhotonTargets.All);

        photonView.RPC("KillCharacter", PhotonTargets.All, (Vector2)hazard.respawnPosition.position, time, (int)hazard.reactionID, Vector2.zero );
      }
    }

    /// <summary>
    /// A mounted target is only knocked off its mount, and only an Alive one is killed. Respawn
    /// time is clamped to 0.8–3 s, so 5 becomes 3 and 0.2 becomes 0.8, and the kill goes to every
    /// client.
    /// </summary>
    public void AttackCharacter( Vector2 respawnPosition, float respawnTime, ReactionID reactionID, Vector2 attackerPosition ) 
    {
      if (characterLife == CharacterLife.Dead || invincibilityTimer > 0 || hasCrossedFinishLine)
        return;

      if( characterLife == CharacterLife.Mounted ) {
        photonView.RPC("GetOffMount", PhotonTargets.All);
      }
      else if( characterLife == CharacterLife.Alive ) {

        if (respawnTime > respawnTimeMax)
          respawnTime = respawnTimeMax;
        else if (respawnTime < respawnTimeMin)
          respawnTime = respawnTimeMin;

        photonView.RPC("KillCharacter", PhotonTargets.All, respawnPosition, respawnTime, (int)reactionID, attackerPosition );
      }
        }

    public void SlowCharacter(SlowHazard hazard)
    {
      float slowTime = hazard.slowedDuration;

      SlowCharacter(hazard.reactionID, transform.position, slowTime);
    }

    /// <summary>
    /// Same filter as attacks, but finished characters can still be slowed. Mounted targets lose
    /// the mount; Alive ones get the DoSlowedReaction RPC on all clients.
    /// </summary>
    public void SlowCharacter(SlowedReactionID reactionID, Vector3 positionPS, float duration)
    {
      if (characterLife == CharacterLife.Dead || invincibilityTimer > 0)
                return;

      if (characterLife == CharacterLife.Mounted) {
        photonView.RPC("GetOffMount", PhotonTargets.All);
      }
      else if( characterLife == CharacterLife.Alive) {

        photonView.RPC("DoSlowedReaction", PhotonTargets.All, (int)reactionID, positionPS, duration );
        
      }
    }
        
    /// <summary>
    /// Applies the modifier on this client only. AddSpeedModifierRPC below sends it to every client
    /// instead.
    /// </summary>
    public void AddSpeedModifierLocal( ModifierType modifierType, float boostAmount, float accelerationRate, float duration) {
      speedModifier.AddSpeedModifier( (int)modifierType, boostAmount, accelerationRate, duration);
    }

    public void AddSpeedModifierRPC(ModifierType modifierType, float boostAmount, float accelerationRate, float duration) {
      photonView.RPC("AddSpeedModifier", PhotonTargets.All, (int)modifierType, boostAmount, accelerationRate, duration );
    }
        
        
    public void SetFinishingPosition( int characterPosition, Vector3 podiumPosition ) {
      characterFinishPosition = characterPosition;
      podiumFinishPosition = podiumPosition;
        }
        
        
    public void SetCharacterSlowedFromButton(bool isSlowed) {
      isSlowedFromItemButton = isSlowed;
        }
        
        
    /// <summary>
    /// Goes through a Vector3 copy; z is dropped when it is assigned back to the Vector2.
    /// </summary>
    public void SetVerticalVelocity( float verticalVelocity ) {
      Vector3 recastVelocity = velocity;
      recastVelocity.y = verticalVelocity;
      velocity = recastVelocity;
        }
        
    public void SetVelocity(float xVelocity, float yVelocity) {
      Vector3 recastVelocity = velocity;
      recastVelocity.x = xVelocity;
      recastVelocity.y = yVelocity;
      velocity = recastVelocity;
        }

    /// <summary>
    /// Refuses once a double jump is used, after the finish, or while already rising faster than
    /// the 34 jump impulse. Otherwise every client runs DoJump with the current x,y.
    /// </summary>
    public void TryDoJump() 
    {
        if (hasDoubleJumped || hasCrossedFinishLine)
            return;

        if (!hasDoubleJumped && velocity.y > jumpImpulseVelocity)
          return;
        if (hasDoubleJumped && velocity.y > doubleJumpImpulseVelocity)
          return;

      photonView.RPC("DoJump", PhotonTargets.All, new Vector2(transform.position.x, transform.position.y));
    }

    /// <summary>
    /// Makes the character Alive and sets invincibility directly. If a death timer is still
    /// running, LateUpdate then cancels the respawn and uses invincibilityAfterDeath instead.
    /// </summary>
    public void ForceRevive(float invincibleTime = 0) {
      characterLife = CharacterLife.Alive;
      invincibilityTimer = invincibleTime;
    }

    /// <summary>
    /// Base factor is (damage + 2 - defense) * 0.2, clamped to 0.2–1. Any positive excess of
    /// attacker ring over defender ring adds up to 0.5. Example: damage 3, defense 1 gives 0.8;
    /// rings 0.7 vs 0.1 give 0.6, capped to 0.5, for a total of 1.3.
    /// </summary>
    public float CalculateDamageFactor(int iDamage, int iDefenseLevel, float iAttackerRingBonus, float iDefenderRingBonus)
    {
      double Slope = .20d;
      double AtkOffset = 2;
      double MaxRingEffect = .5f;
      double MinDamage = .2f;
      double DefaultDamageFactor = ((double)iDamage + AtkOffset - iDefenseLevel) * Slope;
      double RingDifference = (iAttackerRingBonus - iDefenderRingBonus);
      double DamageFactor = 0;

		if(DefaultDamageFactor < MinDamage)
			DefaultDamageFactor = MinDamage;

		if(DefaultDamageFactor > 1.0f)
			DefaultDamageFactor = 1.0f;

		if(RingDifference < 0)				//Make sure the stats that were brought over are greater than 0 otherwise don't give out ring bonus damage.
			RingDifference = 0;

		if(RingDifference > MaxRingEffect)
			RingDifference = MaxRingEffect;		//the ring effect can never exceed the max because it will increase the damage by too much.

		DamageFactor = DefaultDamageFactor + RingDifference; //Now we combine the factors.

		return ((float)DamageFactor);
	}

    #region Remote Procedure Calls
    /// <summary>
    /// The owner jumps from its own grounded state and plays a sound only for the local player's
    /// object. Other clients apply the same impulse, then re-run the step from the sender's
    /// position through UpdateState with isJump set.
    /// </summary>
    [RPC]
    public void DoJump( Vector2 pos, PhotonMessageInfo info )
    {
            if( photonView.isMine ) {
                if( characterController.isGrounded ) {
          velocity.y = jumpImpulseVelocity;
          hasJumpedThisFrame = true;
                  if (RaceController.instance.localPlayerDirector != null && characterController.gameObject == RaceController.instance.localPlayerDirector.gameObject) {
                      if( characterLife == CharacterLife.Mounted )
              SoundController.instance.PlaySound(SoundEnum.MountJump, characterController.gameObject, 0.6f);
            else
              SoundController.instance.PlaySound(SoundEnum.CharacterJump, characterController.gameObject, 0.6f);
            }
                } else if ( !hasDoubleJumped ) {
          velocity.y = doubleJumpImpulseVelocity;
          hasDoubleJumped = true;
          hasJumpedThisFrame = true;
                  if (RaceController.instance.localPlayerDirector != null && characterController.gameObject == RaceController.instance.localPlayerDirector.gameObject) {
                      if( characterLife == CharacterLife.Mounted )
              SoundController.instance.PlaySound(SoundEnum.MountDoubleJump, characterController.gameObject, 0.6f);
                      else
              SoundController.instance.PlaySound(SoundEnum.CharacterDoubleJump, characterController.gameObject, 0.6f);
            }
                }	
            } else {
                if( characterController.isGrounded ) {
          velocity.y = jumpImpulseVelocity;
          hasJumpedThisFrame = true;
                }
                else if( !hasDoubleJumped ) {
          velocity.y = doubleJumpImpulseVelocity;
          hasDoubleJumped = true;
          hasJumpedThisFrame = true;
                }

                UpdateState( pos, velocity, info.timestamp, true );
            }
        }
        
    [RPC]
    public void SetTopSpeedAndAcceleration( float topSpeed, float topAcceleration ) {
      this.topSpeed = topSpeed;
      this.topAcceleration = topAcceleration;
        }
        
    /// <summary>
    /// Runs on every client. It records the slide from the current spot to the respawn point at the
    /// same depth and starts the death timer. It also clears invincibility, speed modifiers and the
    /// double jump, then plays the kill reaction, sounds and HUD updates.
    /// </summary>
    [RPC]
    public void KillCharacter( Vector2 respawnPosition, float respawnTime, int reactionID, Vector2 weaponPosition) {
            
      deathPosition = transform.position;
      this.respawnPosition = new Vector3(respawnPosition.x, respawnPosition.y, deathPosition.z);
      deathTime = respawnTime;
      
      characterLife = CharacterLife.Dead;
      deathTimer = respawnTime;
      // Zero here so that LateUpdate's respawn step grants invincibilityAfterDeath only once the
      // character is back.
      invincibilityTimer = 0f;
      
      speedModifier.ResetAllSpeedModifiers();
      
      hasDoubleJumped = false;
			
			characterDirector.DoKillReaction((ReactionID)reactionID, respawnTime, respawnPosition, weaponPosition);

      SoundController.instance.PlaySound(deathSounds, gameObject);

			RaceHUD.instance.PositionIndicator.RotateAvatar(this.gameObject);
			RaceHUD.instance.PositionIndicator.HideEmoticon(this.gameObject);
      
      if (isMyCharacter) {
        RespawnTime.ShowRespawnTime(transform.position+Vector3.back, respawnTime);
      }

        }
        
    /// <summary>
    /// Ignored after the finish. It grows the capsule, keeping its base at the feet by centering it
    /// at half height, and shifts left by the radius difference, so the right edge stays at x + 1
    /// (x - 0.5 + 1.5). The mount is activated with the message timestamp, or PhotonNetwork.time
    /// offline.
    /// </summary>
    [RPC]
    public void GetOnMount( PhotonMessageInfo info ) {
            
            if( hasCrossedFinishLine )
                return;

      characterLife = CharacterLife.Mounted;
      characterController.radius = mountRadius;
      characterController.height = mountHeight;
      characterController.center = new Vector3(0, mountHeight/2, 0);
      
      transform.position = transform.position + Vector3.left * (mountRadius - characterRadius);
            
            if (PhotonNetwork.offlineMode) {
        characterDirector.mount.Activate(PhotonNetwork.time);
            } else {
        characterDirector.mount.Activate(info.timestamp);
            }
      
      
      if(characterDirector.characterMountedDelegate != null)
        characterDirector.characterMountedDelegate(this.characterDirector);

        }
	
    /// <summary>
    /// Ignored after the finish. It restores the on-foot capsule and gives 0.5 s of invincibility
    /// before the dismount delegate and pointer update.
    /// </summary>
    [RPC]
    public void GetOffMount() {
            
            if ( hasCrossedFinishLine )
                return;

      characterLife = CharacterLife.Alive;
      characterController.radius = characterRadius;
      characterController.height = characterHeight;
      characterController.center = new Vector3(0, characterHeight/2, 0);
      invincibilityTimer = .5f;
      
    	if(characterDirector.characterDismountedDelegate != null)
    	  characterDirector.characterDismountedDelegate(this.characterDirector);
            
            if (characterDirector.isMyCharacter && characterDirector.pointer != null )
              characterDirector.pointer.GetOffMount();
        }

    /// <summary>
    /// Each client applies the boost locally for 0.5 s: boost 1 doubles top speed and rate 100
    /// gives 101x acceleration. It also attaches the boost effect to the character and plays a
    /// sound.
    /// </summary>
    [RPC]
    public void DoCountDownBoost() {
      AddSpeedModifierLocal(ModifierType.Buff, 1, 100, .5f);
      
      GameObject speedBoostEffect = Instantiate(speedBoostCountDownPrefab) as GameObject;
      speedBoostEffect.transform.position = transform.position + new Vector3(0,0,0);
      speedBoostEffect.transform.parent = transform;

      SoundController.instance.PlaySound(SoundEnum.SpeedBoost, transform.position);
        }
    
    public GameObject speedBoostCountDownPrefab;
	#endregion
}
