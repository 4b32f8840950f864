/*
 * Spawns a podium character prefab at one of four placing anchors and hands it the racer's info.
 */
using UnityEngine;

public class Podium : MonoBehaviour
{
    public Transform firstPosition;
    public Transform secondPosition;
    public Transform thirdPosition;
    public Transform fourthPosition;
	
	public void InitializePodiumCharacter (int position, CharacterDirector character)
	{
		// Any position outside 1 to 4 keeps this value of 7777 on every axis and leaves the
		// spawned character unparented.
		Vector3 positionVar = Vector3.one * 7777f;
		
		switch (position)
		{
		case 1:
			// Each placing adds its own fixed offset to its anchor's world position.
			positionVar = firstPosition.position + new Vector3 (0.803f, 3.61f, 0f);
			break;
		case 2:
			positionVar = secondPosition.position + new Vector3 (0.064f, 2.84f, 0f);
			break;
		case 3:
			positionVar = thirdPosition.position + new Vector3 (1f, 3.72f, 0f);
			break;
		case 4:
			positionVar = fourthPosition.position + new Vector3 (0.202f, 2.69f, 0f);
			break;
		default:
			break;
		}
		
		GameObject podiumCharacterGO = Instantiate (Resources.Load ("PodiumCharacter") as GameObject, positionVar, Quaternion.identity) as GameObject;
		
		switch (position)
		{
		case 1:
			// Assigning the parent keeps the world position set at spawn, so the offset survives.
			podiumCharacterGO.transform.parent = firstPosition;
			break;
		case 2:
			podiumCharacterGO.transform.parent = secondPosition;
			break;
		case 3:
			podiumCharacterGO.transform.parent = thirdPosition;
			break;
		case 4:
			podiumCharacterGO.transform.parent = fourthPosition;
			break;
		default:
			break;
		}
		
		PodiumCharacter podiumCharacterScript = podiumCharacterGO.GetComponent<PodiumCharacter> ();
		// Only the character's race info is passed on.
		podiumCharacterScript.Initialize (character.characterRaceInfo);
	}
}
