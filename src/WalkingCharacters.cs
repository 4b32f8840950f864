/*
 * Fills the town with walking characters: one built from null, then a randomized pick of friends.
 * Each character has its own coroutine that alternates standing and walking within horizontal
 * limits. After a race state change, the cast is rebuilt on the next enable, with a three-second
 * delay the first time; otherwise only the animation coroutines restart.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WalkingCharacters : MonoBehaviour
{

    public static WalkingCharacters instance;

    public GameObject townCharacterPrefab;
    private List<TownCharacter> characters = new List<TownCharacter>();
    /// <summary>
    /// Starts true so the first enable builds the cast, and is set again when a race starts.
    /// </summary>
    bool resetFlag = true;
    bool isFirstLoad = true;
    float firstLoadDelay = 3;

    private static float CHARACTER_SCALE = 2.5f;

    private static float SPAWN_Y = -6f;
    private static float SPAWN_Z = -1.5f;
    private static float LIMIT_X_MIN = -30f;
    private static float LIMIT_X_MAX = 30f;
    /// <summary>
    /// Characters spawn and turn back this far inside the x limits, that is, within -27..27.
    /// </summary>
    private static float EDGE_OFFSET = 3f;
    private static float MOVE_SPEED = 1.75f;   //units per second

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        GameController.gameStateChangedDelegate += GameStageChangedHandler;
    }

    void OnDestroy()
    {
        GameController.gameStateChangedDelegate -= GameStageChangedHandler;
    }

    private void GameStageChangedHandler(GameState state)
    {
        if (state == GameState.MultiPlayerRace || state == GameState.SinglePlayerRace)
        {
            resetFlag = true;
        }
    }

    void OnEnable()
    {
        // Nothing is built until the friends model exists.
        if (FriendsModel.instance == null)
        {
            return;
        }

        if (resetFlag)
        {
            if (isFirstLoad)
            {
                isFirstLoad = false;
                Invoke("Reset", firstLoadDelay);
            }
            else
            {
                Reset();
            }
        }
        else
        {
            // Coroutines stop when this object is disabled, so re-enabling restarts one per
            // existing character.
            foreach (TownCharacter character in characters)
            {
                StartCoroutine(DoAnimation(character));
            }
        }
    }

    public void Reset()
    {
        // Stops every walk coroutine and destroys every character before rebuilding.
        StopAllCoroutines();
        resetFlag = false;
        for (int i = characters.Count - 1; i >= 0; i--)
        {
            Destroy(characters[i].gameObject);
        }
        characters = new List<TownCharacter>();
        CreateCharacter(null);  //Professor V is always first

        int maxFriendsCharacters = ServerVarsModel.maxTownCharacters;

        List<FriendsInfo> displayedFriendInfoList = new List<FriendsInfo>();
        List<FriendsInfo> normalList = new List<FriendsInfo>();
        List<FriendsInfo> startList = new List<FriendsInfo>(); //These are wizards haven't won yet

        // Only entries flagged as friends are used: status 0 goes to the start list and the rest
        // go to the normal list.
        foreach (FriendsInfo theFriend in FriendsModel.instance.friendsInfoList)
        {
            if (!theFriend.isFriend)
            {
                continue;
            }

            else if (theFriend.status == 0)
            {
                startList.Add(theFriend);
            }

            else
            {
                normalList.Add(theFriend);
            }
        }//foreach

        //Add from normal list
        while (displayedFriendInfoList.Count < maxFriendsCharacters && normalList.Count > 0)
        {
            int randIndex = Random.Range(0, normalList.Count);
            displayedFriendInfoList.Add(normalList[randIndex]);
            normalList.RemoveAt(randIndex);
        }

        //Add from pinned list
        List<FriendsInfo> favoriteList = new List<FriendsInfo>();
        favoriteList.AddRange(FriendsModel.instance.pinnedFriendsList);

        // Pinned friends fill any remaining room, skipping those already chosen from the normal
        // list.
        while (displayedFriendInfoList.Count < maxFriendsCharacters && favoriteList.Count > 0)
        {
            int randIndex = Random.Range(0, favoriteList.Count);
            if (!displayedFriendInfoList.Contains(favoriteList[randIndex]))
            {
                displayedFriendInfoList.Add(favoriteList[randIndex]);
            }
            favoriteList.RemoveAt(randIndex);
        }

        //Add one more from the race friends list
        List<FriendsInfo> tempTop3 = new List<FriendsInfo>();
        tempTop3.AddRange(FriendsModel.instance.raceFriendsList);
        // Adds at most one race friend, even when the cap is already reached; for example, a cap
        // of 5 already filled by normal friends ends with 6.
        int howManyIWant = displayedFriendInfoList.Count + 1;
        while (displayedFriendInfoList.Count < howManyIWant && tempTop3.Count > 0)
        {
            int randIndex = Random.Range(0, tempTop3.Count);
            if (!displayedFriendInfoList.Contains(tempTop3[randIndex]))
            {
                displayedFriendInfoList.Add(tempTop3[randIndex]);
            }
            tempTop3.RemoveAt(randIndex);
        }

        //if still not enough, add from the start list
        while (displayedFriendInfoList.Count < maxFriendsCharacters && startList.Count > 0)
        {
            // Start-list friends only fill room left below the cap.
            int randIndex = Random.Range(0, startList.Count);
            if (!displayedFriendInfoList.Contains(startList[randIndex]))
            {
                displayedFriendInfoList.Add(startList[randIndex]);
            }
            startList.RemoveAt(randIndex);
        }

        //start creating them in character form
        for (int i = 0; i < displayedFriendInfoList.Count; i++)
        {
            CreateCharacter(displayedFriendInfoList[i]);
        }
    }

    protected void CreateCharacter(FriendsInfo friend)

    {
        GameObject newCharacter = Instantiate(townCharacterPrefab) as GameObject;
        if (newCharacter != null)
        {
            TownCharacter townCharacter = newCharacter.GetComponent<TownCharacter>();
            townCharacter.Initialize(friend);

            characters.Add(townCharacter);
            newCharacter.transform.parent = transform;
            // Picks a random x inside the edge margin, and z drops 0.01 per character so each one
            // gets its own depth.
            newCharacter.transform.localPosition = new Vector3(
                Random.Range(LIMIT_X_MIN + EDGE_OFFSET, LIMIT_X_MAX - EDGE_OFFSET),
                SPAWN_Y,
                SPAWN_Z - (characters.Count * 0.01f));
            // Random.Range(0, 2) with ints yields 0 or 1, so the x scale is +2.5 or -2.5.
            townCharacter.SetSpriteScale(new Vector3(CHARACTER_SCALE * (1 - 2 * Random.Range(0, 2)), CHARACTER_SCALE, 1f));    //Randomly face left and right, but not up or down

            // The coroutine is started only when the new object is active.
            if (newCharacter.activeInHierarchy)
            {
                StartCoroutine(DoAnimation(townCharacter));
            }
        }
    }

    private IEnumerator DoAnimation(TownCharacter character)
    {
        if (character == null)
        {
            yield break;
        }

        //Initialize
        GHTool.StopAnimation(character.gameObject);
        character.PlayAnimation(CharacterAnimations.Stand, true);


        // A random initial wait staggers the characters so they don't move in step.
        yield return new WaitForSeconds(Random.Range(0f, 3f));
        //Start to do the things
        while(this.gameObject.activeSelf)
        {
            if (character == null)
            {
                yield break;
            }

            float actionTime = 0;
            if (character.GetCurrentAnimation() == CharacterAnimations.Stand)
            {
                // Picks a random direction but forces it inward at the edge margin: at x of -27 or
                // below the character walks right, and at 27 or above it walks left.
                int dir = 1 - 2 * Random.Range(0, 2);

                if (character.transform.localPosition.x <= LIMIT_X_MIN + EDGE_OFFSET)
                {
                    dir = 1;
                }
                else if (character.transform.localPosition.x >= LIMIT_X_MAX - EDGE_OFFSET)
                {
                    dir = -1;
                }
                character.SetSpriteScale(new Vector3(CHARACTER_SCALE * dir, CHARACTER_SCALE, 1f));
                actionTime = Random.Range(2f, 6f);
                // Distance is speed times time; for example, 4 seconds covers 7 units.
                GHTool.MoveBy(character.gameObject, Vector3.right * dir * actionTime * MOVE_SPEED, actionTime);
                character.PlayAnimation(CharacterAnimations.Walk, true);
            }
            else
            {
                // After a walk the character stands for 5 to 10 seconds, so walking and standing
                // alternate.
                actionTime = Random.Range(5f, 10f);
                character.PlayAnimation(CharacterAnimations.Stand, true);
            }

            yield return new WaitForSeconds(actionTime);
        }
    }
}
