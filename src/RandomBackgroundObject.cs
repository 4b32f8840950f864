/*
 * On start, the object destroys itself with probability chanceToDisappear, and a value of 0 always
 * keeps it.
 */
using UnityEngine;

public class RandomBackgroundObject : MonoBehaviour 
{
    public float chanceToDisappear;

    public void Start()
    {
        if (Random.value < chanceToDisappear)
        {
            Destroy(gameObject); 
        }
    }
}
