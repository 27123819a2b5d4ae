/*
 * Ends a tutorial step when its object explodes. OnExploded sends OnAchievementCompleted to every
 * GameObject and sets each listed destroy object to fade and be removed. It then enables this
 * component so OnGUI draws a localized completion box. After two seconds the box fades from full
 * to clear over half a second, and the trigger destroys itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class TutorialBurnTrigger : MonoBehaviour
{
    public GUISkin skin, skinJp;
    public GameObject[] destroyObjects;
    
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
        // Starting disabled keeps OnGUI from drawing until OnExploded turns the component on.
        enabled = false;
    }
    
    public IEnumerator OnExploded()
    {
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
            go.SendMessage("OnAchievementCompleted", SendMessageOptions.DontRequireReceiver);

        RemoveAfterDelay remover = null;
        foreach (GameObject go in destroyObjects)
        {
            // Entries that are already destroyed or left empty are skipped.
            if (!go)
                continue;
            remover = (RemoveAfterDelay) go.AddComponent(typeof(RemoveAfterDelay));
            remover.enableFade = true;
            remover.delay = 0;
        }

        // OnGUI starts drawing here, while the coroutine keeps running through the waits below.
        enabled = true;
        
        yield return new WaitForSeconds(2);

        yield return StartCoroutine(Fade(0.5f, 1f, 0f));
        Destroy(this.gameObject);
    }

    public IEnumerator Fade(float duration, float startValue, float endValue)
    {
        for (float t = 0f; t < duration; t += Time.deltaTime)
        {
            // At t = 0.25 of a 0.5-second fade, alpha is Lerp(1, 0, 0.5) = 0.5. The loop stops
            // once t reaches duration, before alpha is set exactly to endValue.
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

        // The box style comes from skin, not from the language-chosen tempSkin.
        GUILayout.BeginVertical(skin.box, GUILayout.Width(600));

        GUILayout.Label(Localizer.Content["infoheaders"]["complete"], headerStyle);

        GUILayout.Label(Localizer.Content["infocontent"]["complete"]);

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
    }
}
