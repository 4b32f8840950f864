/*
 * Shows a floating respawn countdown through one shared instance. Awake stores that instance and
 * hides its object, and ShowRespawnTime places and activates it. Each Update then counts down,
 * fades the sprite and text together, drifts the object upward, and deactivates it once the time
 * reaches zero.
 */
using UnityEngine;

public class RespawnTime : MonoBehaviour 
{
    public tk2dSprite sprite;
    public SpriteText spriteText;

    private Material textMaterial;
    private float respawnTime;
    private float fadeTick;

    private static RespawnTime instance;

    private void Awake()
    {
        instance = this;
        textMaterial = spriteText.renderer.material;
        this.gameObject.SetActive(false);
    }

    private void OnEnable()
    {
        // Each new showing starts at full opacity again, because the last fade left alpha near
        // zero.
        instance.sprite.color = Color.white;
        instance.textMaterial.color = Color.white;
    }

    private void OnDisable()
    {
        transform.position = GHConst.POSITION_OFF_SCREEN;
    }

    protected void Update()
    {
        if (respawnTime > 0)
        {
            respawnTime -= Time.deltaTime;
            if (respawnTime <= 0)
            {
                gameObject.SetActive(false);
            }

            Color color = sprite.color;
            color.a -= fadeTick * Time.deltaTime;
            sprite.color = color;
            textMaterial.color = color;

            spriteText.Text = string.Format("{0:0.00s}", respawnTime);
            transform.position += Vector3.up * Time.deltaTime;
        }
    }

    public static void ShowRespawnTime(Vector3 position, float respawnTime)
    {
        instance.respawnTime = respawnTime;
        // Alpha falls by one over the full respawn time, so a 2-second timer loses 0.5 alpha per
        // second and reaches 0 just as the countdown ends.
        instance.fadeTick = 1f / respawnTime;

        instance.transform.position = position;
        instance.gameObject.SetActive(true);
    }
}
