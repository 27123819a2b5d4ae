/*
 * Same flow as PushHeavy with its own strings: registers an achievement through the "Achievements"
 * controller at Start, tracks horizontal distance while selected, and completes on more than 5
 * metres. Completion makes the controller remove this script through DestroyScript.
 */
using UnityEngine;

[System.Serializable] 
[AddComponentMenu("Achievements/Push Light")]
public class PushLight : MonoBehaviour
{
    public Boo.Lang.Hash achievementName = new Boo.Lang.Hash
                                      { { "en", "Push: Level 1" },
                                 { "ko", "움직입니다. 축하해요" } };

    Boo.Lang.Hash description = new Boo.Lang.Hash
                                      { { "en", "Pushed or pulled a light object a distance of 5 metres" },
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
        // Languages missing from these tables give a null name and description.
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
        // Calls after completion do nothing, because the controller no longer finds the name among
        // unfinished achievements.
        achievementController.CompleteAchievement(achievementName[achievementController.language]);
    }

    public void DestroyScript()
    {
        Destroy(this);
    }

    public void OnSelected(NetworkPlayer player)
    {
        // Recording here makes the 5 metre distance count from the point of selection.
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
        var heightIgnored = new Vector3(transform.position.x, 0, transform.position.z);
        var initialHeightIgnored = new Vector3(initialPosition.x, 0, initialPosition.z);
        // Only x and z count: moving 3 along x and 4 along z is exactly 5 and does not complete;
        // anything further does.
        if (Vector3.Distance(heightIgnored, initialHeightIgnored) > 5)
            TriggerComplete();
    }
}
