/*
 * Shows completed achievements in a window toggled by the tab key, and pops up a timed
 * notification whenever the AchievementController on the same object completes one. Awake centres
 * a box on the main camera, picks fonts from the controller's language and sets the label styles.
 * OnGUI draws the window only while the toggle is on, listing the controller's
 * completedAchievements. CreateAchievementNotification builds a sounding background with two text
 * children under this object and hands it to its NotificationFade, which fades and later destroys
 * it.
 */
using System.Collections;
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Achievements/GUI")]
[RequireComponent(typeof(AchievementController))] 
public class AchievementGUI : MonoBehaviour
{
    Vector2 scrollPosition;
    bool isEnabled = false;
    Rect boxSize;
    public Texture2D backgroundTexture;
    public Font headerFontEn;
    public Font descriptionFontEn;
    public Font headerFontKo;
    public Font descriptionFontKo;
    public float disappearDelay = 3;
    public float disappearSpeed = 3;
    string achievementString = string.Empty;
    public AudioClip achievementSound;

    private string language;

    /// <summary>
    /// Each notification overwrites these, so they only ever point at the parts of the most recent
    /// one.
    /// </summary>
    GUITexture background;
    GUIText header;
    GUIText description;
    GUIText score;

    private AchievementController achievementController;

    private GUIStyle headerStyle;
    private GUIStyle textStyle;

    private Rect mainWindowRect;

    private Font headerFont;
    private Font descriptionFont;

    public virtual void Awake()
    {
        // Width is fixed at 600 px and height is 75% of the camera, centred on both axes: a
        // 1280x800 camera gives height 600 and a top-left corner of (340, 100).
        var width = 600;
        var height = Camera.main.pixelHeight * 0.75f;
        boxSize = new Rect(
            (Camera.main.pixelWidth - width) / 2,
            (Camera.main.pixelHeight - height) / 2,
            width,
            height
        );

        // RequireComponent guarantees the controller exists here; its language is read only once,
        // so later changes to it are not seen.
        achievementController = (AchievementController)GetComponent(typeof(AchievementController));
        language = achievementController.language;

        headerStyle = new GUIStyle();
        textStyle = new GUIStyle();

        // Only "ko" selects the Korean fonts; "en" and every other value fall back to the English
        // ones.
        switch (language)
        {
            case "ko":
                headerFont = headerFontKo;
                descriptionFont = descriptionFontKo;
                break;
            case "en":
                headerFont = headerFontEn;
                descriptionFont = descriptionFontEn;
                break;
            default:
                headerFont = headerFontEn;
                descriptionFont = descriptionFontEn;
                break;
        }

        headerStyle.font = headerFont;
        textStyle.font = descriptionFont;

        headerStyle.normal.textColor = new Color(1, 1, 1);
        textStyle.normal.textColor = new Color(1, 1, 1);

        // The negative margins pull each description up under its header, and the bottom margin of
        // 15 spaces out consecutive entries.
        headerStyle.margin.bottom = -1;
        headerStyle.margin.top = 5;
        textStyle.margin.top = -1;
        textStyle.margin.bottom = 15;
        textStyle.margin.left = 15;

        // GUILayout.Window returns the rect after any drag, and storing it here and at the call
        // below keeps the window where the user left it.
        mainWindowRect = boxSize;
    }

    /// <summary>
    /// Shows achievements screen when tab is pressed.
    /// </summary>
    public virtual void Update()
    {
        // GetKeyDown is true only on the frame the key goes down, so holding tab toggles once.
        if (Input.GetKeyDown("tab"))
            isEnabled = !isEnabled;
    }

    /// <summary>
    /// Displays a list of completed achievements on the screen.
    /// </summary>
    public virtual void OnGUI()
    {
        if (isEnabled)
        {
            // The fixed window id is 10; the lambda ignores the id it receives and just draws the
            // contents.
            mainWindowRect = GUILayout.Window(10, mainWindowRect, windowId => AchievementWindow(), "Completed Achievements");
        }
    }

    public void AchievementWindow()
    {
        // scrollPosition persists between frames so the list keeps its scroll offset while open.
        scrollPosition = GUILayout.BeginScrollView(scrollPosition, GUILayout.Width(boxSize.width));

        // Hashtable enumeration has no set order, so entries need not appear in completion order;
        // names and descriptions must be strings or the casts throw.
        foreach (object achievementName in achievementController.completedAchievements.Keys)
        {
            Hashtable achievement = (Hashtable)achievementController.completedAchievements[achievementName];

            GUILayout.Label((string)achievementName, headerStyle);
            GUILayout.Label((string)achievement["description"], textStyle);
        }
        GUILayout.EndScrollView();
    }
    
    public void CreateAchievementNotification(object achievementName, object description)
    {

        achievementString += achievementName + " - " + description + "\n";

        // Centred horizontally and placed at one fifth of the leftover height: a 1280x800 camera
        // and a 600x100 texture give (340, 140), using integer division.
        var backgroundPosition = new Vector2(
            (Camera.main.pixelWidth - backgroundTexture.width) / 2,
            (Camera.main.pixelHeight - backgroundTexture.height) / 5
        );

        // Parenting under this object groups every notification here; the clip plays once because
        // looping is off.
        GameObject backgroundObject = new GameObject(achievementName + " Notification");
        backgroundObject.AddComponent(typeof(AudioSource));
        backgroundObject.audio.clip = achievementSound;
        backgroundObject.audio.loop = false;
        backgroundObject.audio.Play();
        backgroundObject.transform.parent = transform;
        background = backgroundObject.AddComponent(typeof(GUITexture)) as GUITexture;
        backgroundObject.AddComponent(typeof(NotificationFade));
        background.texture = backgroundTexture;
        // With zero scale and position the GUITexture draws only through pixelInset, so the rect
        // below is in plain screen pixels.
        background.transform.localScale = Vector3.zero;
        background.transform.position = Vector3.zero;
        background.pixelInset = new Rect(backgroundPosition.x, backgroundPosition.y, backgroundTexture.width, backgroundTexture.height);

        GameObject headerObject = new GameObject("AchievementHeader");
        headerObject.transform.parent = backgroundObject.transform;
        header = headerObject.AddComponent(typeof(GUIText)) as GUIText;
        // The font and its material are copied per notification so that NotificationFade, which
        // changes material alpha, fades this text alone and not the shared font or other
        // notifications.
        header.font = (Font)Instantiate(headerFont, transform.position, transform.rotation);
        header.font.material = (Material)Instantiate(header.font.material, transform.position, transform.rotation);
        header.text = (string)achievementName;
        // For a 1280 px wide camera this is x = 625 / 2 + 94 = 406, and 35 px below the top of the
        // background; the description sits 3 px further right and 40 px lower.
        header.pixelOffset = new Vector2(((Camera.main.pixelWidth - 655) / 2) + 94, backgroundPosition.y + backgroundTexture.height - 35);

        GameObject descriptionObject = new GameObject("AchievementDescription");
        descriptionObject.transform.parent = backgroundObject.transform;
        this.description = descriptionObject.AddComponent(typeof(GUIText)) as GUIText;
        this.description.font = (Font)Instantiate(descriptionFont, transform.position, transform.rotation);
        this.description.font.material = (Material)Instantiate(this.description.font.material, transform.position, transform.rotation);
        this.description.text = (string)description;
        this.description.pixelOffset = new Vector2(((Camera.main.pixelWidth - 655) / 2) + 97, backgroundPosition.y + backgroundTexture.height - 75);

        ScrollDownAchievement(backgroundObject, disappearDelay);
    }

    public void ScrollDownAchievement(GameObject backgroundObject, float disappearDelay)
    {
        NotificationFade fade = (NotificationFade)backgroundObject.GetComponent(typeof(NotificationFade));
        // The coroutine is started on the notification's own component, so its lifetime is tied to
        // that object rather than to this one.
        fade.StartCoroutine(fade.InvokeFade(disappearDelay, disappearSpeed));
    }
}
