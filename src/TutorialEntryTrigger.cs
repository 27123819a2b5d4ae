/*
 * Marks a tutorial step complete when an object tagged TutorialTrigger enters this trigger. It
 * sends OnAchievementCompleted to every GameObject and plays achievementSound if one is set. It
 * fades out the entering object and destroyObjects, and spawns each prefab in spawnObjects at its
 * transform. Then it hides its own renderer and enables itself so OnGUI draws a localized header.
 * After one second the header fades over half a second and the object destroys itself.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Pairs a prefab to spawn with a transform whose position and rotation place the new copy.
/// </summary>
[Serializable]
public class SpawnObject
{
    public Transform @object;
    public Transform objectTransform;
}

[Serializable]
public class TutorialEntryTrigger : MonoBehaviour
{
    public GUISkin skin, skinJp;
    public GameObject[] destroyObjects;
    public SpawnObject[] spawnObjects;
    public AudioClip achievementSound;

    private Color displayColor = Color.white;
    private GUIStyle headerStyle;
    private GUISkin tempSkin;

    public void Start()
    {
        // set skin
        if (Localizer.appLanguage == Localizer.Language.JP)
            tempSkin = skinJp;
        else
            tempSkin = skin;
        headerStyle = tempSkin.FindStyle("Header");
        // disable this init script
        enabled = false;
    }

    /// <summary>
    /// Returning IEnumerator lets Unity run this handler as a coroutine, so the wait and fade
    /// happen inside it. Other tags change nothing.
    /// </summary>
    public IEnumerator OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("TutorialTrigger"))
        {
            foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
                go.SendMessage("OnAchievementCompleted", SendMessageOptions.DontRequireReceiver);

            if (achievementSound)
            {
                // An AudioSource is added at runtime, and only when a sound is assigned.
                gameObject.AddComponent(typeof(AudioSource));
                audio.clip = achievementSound;
                audio.Play();
            }
            RemoveAfterDelay remover = (RemoveAfterDelay) other.gameObject.AddComponent(typeof(RemoveAfterDelay));
            remover.enableFade = true;
            remover.delay = 0;

            foreach (GameObject go in destroyObjects)
            {
                if (!go)
                    continue;
                remover = (RemoveAfterDelay) go.AddComponent(typeof(RemoveAfterDelay));
                remover.enableFade = true;
                remover.delay = 0;
            }

            foreach (SpawnObject obj in spawnObjects)
                Instantiate(obj.@object, obj.objectTransform.position, obj.objectTransform.rotation);
            
            enabled = true;
            // Hiding the renderer removes the trigger's visual, while the object lives on to
            // finish the coroutine and the GUI.
            renderer.enabled = false;

            // print victory text
            yield return new WaitForSeconds(1);
            
            yield return StartCoroutine(Fade(0.5f, 1f, 0f));
            Destroy(this.gameObject);
        }
    }

    public IEnumerator Fade(float duration, float startValue, float endValue)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            displayColor.a = Mathf.Lerp(startValue, endValue, t / duration);
            yield return null;
        }
    }

    public void OnGUI()
    {
        GUI.skin = tempSkin;

        GUI.color = displayColor;

        GUILayout.BeginVertical(GUILayout.Height(Screen.height));
        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
        GUILayout.FlexibleSpace();

        // Only the header label is drawn in this box.
        GUILayout.BeginVertical(skin.box, GUILayout.Width(600));

        GUILayout.Label(Localizer.Content["infoheaders"]["complete"], headerStyle);

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
    }

    public void OnDisable()
    {
    }
}
