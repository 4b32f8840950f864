/*
 * Fades out and then destroys its GameObject. On start it stops all child particle systems, and
 * each frame it lowers the sprite alpha linearly until destroyTime has passed.
 */
using UnityEngine;

public class TigerMagicDestroyScript : MonoBehaviour {

    private tk2dSprite  	sprite;

    private float           destroyTime     = 1;
    private float           destroyTimer    = 1;

	private void Start () {
        ParticleSystem[] particles = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem ps in particles)
            ps.Stop();

        sprite = GetComponent<tk2dSprite>();
	}
	
	private void Update () {
        destroyTimer -= Time.deltaTime;

        if (sprite != null)
            sprite.color = new Color(1, 1, 1, destroyTimer / destroyTime);

        if (destroyTimer <= 0)
            Destroy(gameObject);
	}
}
