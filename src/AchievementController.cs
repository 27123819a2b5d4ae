using System.Collections;
using UnityEngine;

/// <summary>
/// Keeps pending and completed achievements keyed by their localized name, plus the running score.
/// </summary>
[System.Serializable]
[AddComponentMenu("Achievements/Controller")]
public class AchievementController : MonoBehaviour
{
    /// <summary>
    /// The language used in the level.
    /// </summary>
    public string language = "en";
    /// <summary>
    /// The achievements that are not completed.
    /// </summary>
    public Hashtable achievements;
    /// <summary>
    /// The achievements that are completed.
    /// </summary>
    public Hashtable completedAchievements;
    AchievementGUI achievementGUI;
    int score = 0;

    public virtual void Awake()
    {
        achievementGUI = (AchievementGUI)GetComponent(typeof(AchievementGUI));
        achievements = new Hashtable();
        completedAchievements = new Hashtable();
    }

    /// <summary>
    /// Initializes the achievement, adding the achievement if it doesn't exist.
    /// </summary>
    public void InitializeAchievement(object achievementName, object description, object score, object transformObject)
    {
        //Adding an achievement when there is none will make the achievement show up in the list.
        if (!achievements.ContainsKey(achievementName))
        {
            // Each entry holds completed, description, score and the components that can complete
            // it. Every such component needs a public DestroyScript method.
            var objects = new UnityScript.Lang.Array();
            objects.Add(transformObject);

            var achievement = new Boo.Lang.Hash();
            achievement.Add("completed", false);
            achievement.Add("description", description);
            achievement.Add("score", score);
            achievement.Add("objects", objects);
            achievements.Add(achievementName, achievement);
        }
        //Adding an achievement that exists will register another transform that can trigger the completion of the achievement.
        else
        {
            ((UnityScript.Lang.Array)((Hashtable)achievements[achievementName])["objects"]).Add(transformObject);
        }
    }

    /// <summary>
    /// Completes an achievement.
    /// </summary>
    /// <param name="achievementName">
    /// The name of the achievement.
    /// </param>
    public void CompleteAchievement(object achievementName)
    {
        // Unknown names and already completed names both give null here, because completion
        // removes the pending entry.
        Hashtable achievement = achievements[achievementName] as Hashtable;

        //If achievement is completed, dont do anything.
        if (achievement == null || (bool)achievement["completed"])
        {
            return;
        }

        achievement["completed"] = true;

        //Destroy all SelectObject components.
        foreach (object selectable in (IEnumerable)achievement["objects"])
        {
            // This is a reflection call. An object without a public DestroyScript makes GetMethod
            // return null and this line throw. The stored score must be a boxed int for the cast
            // below.
            selectable.GetType().GetMethod("DestroyScript").Invoke(selectable, null);
        }

        //Increase score and show notification.
        score += (int)achievement["score"];

        achievementGUI.CreateAchievementNotification(achievementName, achievement["description"]);

        //Add to completed achievements.
        var completed = new Boo.Lang.Hash();
        completed.Add("description", achievement["description"]);
        completed.Add("score", achievement["score"]);
        // Add throws if this name is already in completedAchievements.
        completedAchievements.Add(achievementName, completed);

        //Remove from achievement list.
        achievements.Remove(achievementName);
    }

    /// <summary>
    /// Gets whether an achievement is completed.
    /// </summary>
    /// <returns>
    /// Whether the achievement is completed.
    /// </returns>
    /// <param name='achievementName'>
    /// The name of the achievement.
    /// </param>
    public bool IsAchievementComplete(object achievementName)
    {
        if (completedAchievements.ContainsKey(achievementName))
            return true;

        // The name must be either completed or still pending; otherwise the lookup yields null and
        // this line throws.
        return (bool)((Hashtable)achievements[achievementName])["completed"];
    }

    public int GetScore()
    {
        return score;
    }

    public object OtherObjects(object achievementName)
    {
        // This is valid only for names still pending, since completed ones are removed from
        // achievements.
        return ((Hashtable)achievements[achievementName])["objects"];
    }
}
