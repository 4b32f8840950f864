/*
 * Animates one collectible icon flying from a spawn point into the matching stat bar. Initialize
 * picks the target bar from ResourceType and launches the rigidbody in a randomly spread
 * direction; Update steers it toward the bar over time. Hitting the bar's trigger plays a sound,
 * removes the icon and either pulses the bar or adds iconCount to it.
 */
using UnityEngine;

public class FlyingResourceIconScript : MonoBehaviour {
	public CurrencyType ResourceType;
	
	private float speed = 10;
	private float acceleration = 15;
	private Transform thisTransform;
	private CurrencyBar target;
	private Transform targetTransform;
	private Vector3 startVelocity;
	private float travelTime = 1.5f;
	private float timer = 0;
	
	private float spinSpeed = 30;
	/// <summary>
	/// Launch directions are spread over this many degrees, centred on the line to the target.
	/// </summary>
	private float spread = 100.0f; //how wide the stream of icons should be
	
	private bool finished = false;
	/// <summary>
	/// 0 means the bar only pulses on arrival; any other value is added to the bar.
	/// </summary>
	private float iconCount = 0.0f;
	
	public void Initialize(Vector3 startingPosition, float iconCount = 0)
	{
		thisTransform = transform;
		thisTransform.position = startingPosition;
		
		this.iconCount = iconCount;
		
		if(ResourceType == CurrencyType.Gold)
		{
			target = StatsBar.instance.playerGoldBar;
		}
		else if(ResourceType == CurrencyType.Beans)
		{
			target = StatsBar.instance.playerBeansBar;
		}
		else if(ResourceType == CurrencyType.Diamond)
		{
			target = StatsBar.instance.playerDiamondBar;
		}
		else if(ResourceType == CurrencyType.Energy){
			target = StatsBar.instance.playerEnergyBar;
		}else if(ResourceType == CurrencyType.GreenGem){
			target = StatsBar.instance.playerEXPBar;
		}
		else
		{
			// Any other currency type schedules this object's removal.
			Destroy(gameObject);
		}
		
		targetTransform = target.gameObject.transform;
		
		Vector3 dirToTarget = targetTransform.position - thisTransform.position;
		// Rotates the direction to the target by a random angle in [-50, 50] degrees about z, so
		// successive icons fan out.
		float randomAngle = Random.Range (spread * -0.5f, spread * 0.5f);
		dirToTarget = Quaternion.Euler(0, 0, randomAngle) * dirToTarget;
		startVelocity = dirToTarget.normalized * speed;
		rigidbody.velocity = startVelocity;
		// The icon spins at 30 around z.
		rigidbody.angularVelocity = new Vector3(0, 0, spinSpeed);
	}

	// Update is called once per frame
	void Update () {
		if(finished)
		{
			return;
		}
		
		// Speed grows by 15 per second: after 0.75 s it is 10 + 15 * 0.75 = 21.25.
		speed += acceleration * Time.deltaTime;
		timer += Time.deltaTime;
		// Blends from the launch velocity to flying straight at the target; Vector3.Lerp clamps
		// its factor, so after 1.5 s it is pure homing.
		Vector3 curVelocity = Vector3.Lerp(startVelocity, (targetTransform.position - thisTransform.position).normalized*speed, timer/travelTime);
		rigidbody.velocity = curVelocity;
	}
	
	void OnTriggerEnter(Collider iCollider)
	{
		// Only a collision with the target bar's own object ends the flight; other triggers are
		// ignored.
		if(iCollider.gameObject == target.gameObject)
		{
			finished = true;
			// Hides the sprite at once, since Unity removes the object only at the end of the
			// frame.
			GetComponent<tk2dSprite>().enabled = false;
			
			
			if(ResourceType == CurrencyType.Gold)
			{
				SoundController.instance.PlaySound
					(new SoundEnum[] {SoundEnum.GoldBar1, SoundEnum.GoldBar2});
			}
			else if(ResourceType == CurrencyType.Beans)
			{
				SoundController.instance.PlaySound
					(new SoundEnum[] {SoundEnum.WoodBar1, SoundEnum.WoodBar2});
			}
			else if(ResourceType == CurrencyType.Diamond)
			{
				SoundController.instance.PlaySound
					(new SoundEnum[] {SoundEnum.GoldBar1, SoundEnum.GoldBar2});
			}
			else if(ResourceType == CurrencyType.GreenGem)
			{
				SoundController.instance.PlaySound
					(new SoundEnum[] {SoundEnum.WoodBar1, SoundEnum.WoodBar2});
			}
			
			// Object destruction is deferred, so the bar update below still runs.
			Destroy(gameObject);
			if(iconCount == 0) {
				target.PulseIcon();
			} else {
				target.PulseAndIncrementCurrency(iconCount);
			}
			
		}
	}
}
