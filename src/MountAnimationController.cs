/*
 * Drives the mount sprite's visibility, playback speed, jump animations and invincibility tint
 * each frame while the race is running or finished. Update does nothing until SetMountSprite has
 * supplied a sprite, and Start reads that sprite's default tick, so the sprite has to be set
 * before Start runs. Each frame, UpdateActiveSprite shows or hides the sprite to match whether the
 * character is mounted. UpdateMovementAnimation scales the run speed and picks jump animations by
 * comparing this frame's grounded flag and velocity with the previous frame's.
 * UpdateDeathAndRespawnAnimation copies the character sprite's colour onto the mount.
 * SetAnimationTick and ResetAnimationTick widen or restore the clamp range used for the run tick.
 */
using UnityEngine;

public class MountAnimationController : MonoBehaviour
{
    public MountLWFSprite mountSprite { get; private set; }
    public CharacterState characterState { get; private set; }
    public CharacterDirector characterDirector { get; private set; }

    protected bool isPlayingRespawningAnimation;
    protected bool playedPodiumAnimation;


    protected RaceController raceController;
    protected Material characterSpriteMaterial;
    protected Material mountSpriteMaterial;

    /// <summary>
    /// The run tick is clamped to [minTickRate, maxTickRate], which Start sets to half and double
    /// of defaultTickRate.
    /// </summary>
    protected float defaultTickRate;
    protected float maxTickRate;
    protected float minTickRate;

    /// <summary>
    /// JumpCrest is chosen on the frame when vertical speed falls from above this value to at or
    /// below it, for example from 22 to 19.
    /// </summary>
    protected float velocityToTriggerJumpCrestAnimation = 20;
    protected Vector3 velocityLastFrame = Vector3.zero;
    /// <summary>
    /// Starts true, so a character that is airborne on the first counted frame is treated as having
    /// just left the ground.
    /// </summary>
    protected bool groundedLastFrame = true;

    protected float fadingOut = 1.0f;
    protected float spriteAlphaMin = 0.4f;
    protected float spriteFadeSpeed = 3f;


    protected virtual void Awake()
    {
        raceController = RaceController.instance;
        characterState = GetComponent<CharacterState>();
        characterDirector = GetComponent<CharacterDirector>();
    }

    protected virtual void Start()
    {
        // Start recomputes both bounds, which overwrites any SetAnimationTick call made before it.
        defaultTickRate = mountSprite.GetDefaultTick();
        maxTickRate = defaultTickRate * 2;
        minTickRate = defaultTickRate / 2;
    }

    protected virtual void OnDestroy()
    {
        characterDirector = null;
        characterState = null;
    }

    protected virtual void Update()
    {
        if (mountSprite == null)
        {
            // We haven't properly initialized yet
            return;
        }

        // In any other race state the sprite is left exactly as it was, including its tick and
        // active flag.
        if (raceController.currentRaceState == RaceState.Racing ||
            raceController.currentRaceState == RaceState.PostRace)
        {
            UpdateActiveSprite();
            UpdateMovementAnimation();
            UpdateDeathAndRespawnAnimation();
        }
    }

    protected void UpdateActiveSprite()
    {
        // SetActive is only called when the active flag disagrees with the mounted state, not on
        // every frame.
        if (characterState.characterLife == CharacterLife.Mounted &&
            !mountSprite.gameObject.activeSelf)
        {
            mountSprite.gameObject.SetActive(true);
        }

        if (characterState.characterLife != CharacterLife.Mounted &&
            mountSprite.gameObject.activeSelf)
        {
            mountSprite.gameObject.SetActive(false);
        }
    }

    protected void UpdateMovementAnimation()
    {
        bool isGrounded = characterState.characterController.isGrounded;
        Vector3 velocity = characterState.velocity;
        MountAnimations animationPlaying = mountSprite.currentAnimation;
        CharacterLife characterLife = characterState.characterLife;

        // The tick goes back to default every frame before any branch, so every early return below
        // leaves the sprite at default speed; only the Run branch overrides it.
        mountSprite.SetTickRate(defaultTickRate);
        // This return skips the bookkeeping at the end of the method, so after a dismount or an
        // attack or special animation the next checked frame compares against older grounded and
        // velocity values.
        if (characterLife != CharacterLife.Mounted ||
            animationPlaying == MountAnimations.Attack ||
            animationPlaying == MountAnimations.Special1 ||
            animationPlaying == MountAnimations.Special2 ||
            animationPlaying == MountAnimations.Special3)
        {
            return;
        }

        if (animationPlaying == MountAnimations.Run)
        {
            if (velocity.x > 0.1f)
            {
                // The tick is inversely proportional to horizontal speed. With topSpeed 10 and
                // default 0.05, velocity.x 10 gives 0.05; velocity.x 5 gives 0.1, which equals the
                // max of 0.1; velocity.x 25 gives 0.02, which is clamped up to the min of 0.025.
                float newTick = characterState.topSpeed / velocity.x * defaultTickRate;
                if (newTick < minTickRate)
                {
                    newTick = minTickRate;
                } else if (newTick > maxTickRate)
                {
                    newTick = maxTickRate;
                }
                mountSprite.SetTickRate(newTick);
            }
            else
            {
                // Speeds at or below 0.1, including any backwards movement, use this flagged call
                // with 1f instead of the clamped formula.
                mountSprite.SetTickRate(1f, true);
            }
        }

        // When the mount leaves the ground, JumpStart plays only if it is moving upward.
        if (!isGrounded && groundedLastFrame)
        {
            if (velocity.y > 0f)
            {
                mountSprite.PlayAnimation(MountAnimations.JumpStart, true);
            }
        }
        else if (!isGrounded && !groundedLastFrame)
        {
            // While airborne, any frame with higher vertical speed than the last plays JumpDouble
            // before the crest or fall checks are tried.
            if (velocity.y > velocityLastFrame.y)
            {
                mountSprite.PlayAnimation(MountAnimations.JumpDouble, false);
            }
            else if (velocityLastFrame.y > velocityToTriggerJumpCrestAnimation &&
                     velocity.y <= velocityToTriggerJumpCrestAnimation)
            {
                if (animationPlaying == MountAnimations.JumpStart)
                {
                    mountSprite.PlayAnimation(MountAnimations.JumpCrest, false);
                }
            }
            else if (animationPlaying == MountAnimations.Run)
            {
                mountSprite.PlayAnimation(MountAnimations.JumpFall, true);
            }
        }
        else if (!groundedLastFrame && isGrounded)
        {
            mountSprite.PlayAnimation(MountAnimations.JumpLand, false);
        }

        // Stored only when the method gets this far, so these values reflect the last frame the
        // mount was in an animatable state.
        groundedLastFrame = isGrounded;
        velocityLastFrame = velocity;
    }

    protected void UpdateDeathAndRespawnAnimation()
    {
        // Both materials are fetched once and cached; until both exist, the tint code below waits.
        if (mountSpriteMaterial == null && mountSprite != null)
        {
            mountSpriteMaterial = mountSprite.renderer.material;
        }

        if (characterSpriteMaterial == null)
        {
            characterSpriteMaterial = characterDirector.characterAnimation.characterLWFSprite.renderer.material;
        }

        if (mountSpriteMaterial == null || characterSpriteMaterial == null)
        {
            // We haven't initialized yet
            return;
        }

        // Set the invincibility animation
        if (characterState.invincibilityTimer > 0f)
        {
            // While invincible, the mount takes the character sprite's colour on every frame, so
            // it follows any colour changes made to the character.
            isPlayingRespawningAnimation = true;
            mountSpriteMaterial.color = characterSpriteMaterial.color;
        }
        else if (isPlayingRespawningAnimation)
        {
            // One more copy is made on the first frame after the timer ends, so the mount ends on
            // the character's current colour; after that, copying stops.
            isPlayingRespawningAnimation = false;
            mountSpriteMaterial.color = characterSpriteMaterial.color;
        }
    }

    public void SetMountSprite(MountLWFSprite mountSprite)
    {
        this.mountSprite = mountSprite;
    }

    /// <summary>
    /// Arguments are multipliers of defaultTickRate; the defaults of 0.5 and 2 give the same range
    /// as ResetAnimationTick.
    /// </summary>
    public void SetAnimationTick(float minTick = 0.5f, float maxTick = 2f)
    {
        maxTickRate = defaultTickRate * maxTick;
        minTickRate = defaultTickRate * minTick;
    }

    public void ResetAnimationTick()
    {
        maxTickRate = defaultTickRate * 2;
        minTickRate = defaultTickRate / 2;
    }
}
