/*
 * Registers a localized achievement with the controller on the object named "Achievements" and
 * completes it once this object, while selected, moves more than 5 metres horizontally. Awake
 * finds the controller before Start registers. On completion the controller calls DestroyScript on
 * every registered component, removing this script.
 */
using UnityEngine;

[System.Serializable] 
[AddComponentMenu("Achievements/Push Heavy")]
public class PushHeavy : MonoBehaviour
{
    public Boo.Lang.Hash achievementName = new Boo.Lang.Hash
                                      { { "en", "Push: Level 3" },
                                    { "ko", "움직입니다. 축하해요" } };

    Boo.Lang.Hash description = new Boo.Lang.Hash
                                      { { "en", "Pushed or pulled a heavy object a distance of 5 metres" },
                                    { "ko", "5m 정도 밀렸거나 당겨졌습니다" } };

    int score = 25;

    private bool isEnabled = false;
    private AchievementController achievementController;
    private Vector3 initialPosition;

    public virtual void Awake()
    {
        achievementController = (AchievementController)GameObject.Find("Achievements").GetComponent(typeof(AchievementController));
    }

    public virtual void Start()
    {
        // Name and description are picked by the controller's language; passing this lets the
        // controller call DestroyScript later.
        achievementController.InitializeAchievement(achievementName[achievementController.language], description[achievementController.language], score, this);
    }

    /// <summary>
    /// Checks if achievement is completed when selected.
    /// Because Update will be only called on selected objects.
    /// </summary>
    public virtual void Update()
    {
        if (isEnabled)
            CheckCompletion();
    }

    public void TriggerComplete()
    {
        achievementController.CompleteAchievement(achievementName[achievementController.language]);
    }

    public void DestroyScript()
    {
        Destroy(this);
    }

    public void OnSelected(NetworkPlayer player)
    {
        // The start point is reset on every selection, so distance does not add up across separate
        // selections.
        initialPosition = transform.position;
        isEnabled = true;
    }

    public void OnDeselected(NetworkPlayer player)
    {
        isEnabled = false;
    }

    /// <summary>
    /// Checks the completion of the achievement.
    /// </summary>
    public void CheckCompletion()
    {
        // Height is zeroed so lifting does not count: moving from (0,0,0) to (3,10,4) measures
        // exactly 5, which is not enough.
        var heightIgnored = new Vector3(transform.position.x, 0, transform.position.z);
        var initialHeightIgnored = new Vector3(initialPosition.x, 0, initialPosition.z);
        if (Vector3.Distance(heightIgnored, initialHeightIgnored) > 5)
            TriggerComplete();
    }
}
