/*
 * Ends the tutorial flight when the Player enters the trigger. With enableSinglePlayerOnly set, it
 * hosts a local game and loads Arena Park. Otherwise it leaves any current session and tries to
 * join the host saved in PlayerPrefs. While connecting, OnGUI shows a status box, and after a
 * failure it offers a retry or a singleplayer game. Both paths send request messages to every
 * GameObject, for a listener such as NetworkController to handle.
 */
using System;
using System.Text;
using UnityEngine;

[Serializable]
public class TutorialPostFlight : MonoBehaviour
{
    public GUISkin skin;

    // on true, creates instance of singleplayer game (advances to final stage)
    public bool enableSinglePlayerOnly = true;

    private bool clientFail = false;
    private string host;

    public void Start()
    {
        // Falls back to the local machine when no host has been saved.
        host = PlayerPrefs.GetString("host", "127.0.0.1");
        // Starting disabled hides OnGUI until the multiplayer path enables the component.
        enabled = false;
    }

    // upon entering the trigger, tell the GUI to search for available game servers for loading a level
    public void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            if (enableSinglePlayerOnly)
                CreateServer();
            else
            {
                enabled = true;

                // Leaving any current session and master server listing first lets the new
                // connection start fresh.
                Network.Disconnect();
                MasterServer.UnregisterHost();

                Connect();
            }
        }
    }

    public void OnFailedToConnect(NetworkConnectionError error)
    {
        // The flag switches OnGUI from the status line to the retry prompt.
        clientFail = true;
    }

    public void OnGUI()
    {
        GUI.skin = skin;
        GUILayout.BeginVertical(GUILayout.Height(Screen.height));
        GUILayout.FlexibleSpace();

        GUILayout.BeginHorizontal(GUILayout.Width(Screen.width));
        GUILayout.FlexibleSpace();

        GUILayout.BeginVertical(skin.box);

        if (!clientFail)
        {
            GUILayout.Label("Connecting to multiplayer server...");
        }
        else
        {
            GUILayout.Label("Couldn't find main server. Create a singleplayer game?");
            GUILayout.Space(15);

            GUILayout.BeginHorizontal();

            // Button returns true only on the frame it is clicked. A retry starts a new connection
            // request and shows the status line again.
            if (GUILayout.Button("No, retry"))
            {
                Connect();
                clientFail = false;
            }
            else if (GUILayout.Button("Yes"))
                CreateServer();

            GUILayout.EndHorizontal();
        }

        GUILayout.EndVertical();

        GUILayout.FlexibleSpace();
        GUILayout.EndHorizontal();

        GUILayout.FlexibleSpace();
        GUILayout.EndVertical();
    }

    public void Connect()
    {
        clientFail = false;
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
            go.SendMessage("OnRequestServerConnect", host, SendMessageOptions.DontRequireReceiver);
    }

    public void CreateServer()
    {
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
        {
            // Each object gets both requests in turn, so a listener starts the server before it is
            // asked to load the level.
            go.SendMessage("OnRequestServerStart", "Singleplayer Game", SendMessageOptions.DontRequireReceiver);
            go.SendMessage("OnRequestLevelLoad", "Arena Park", SendMessageOptions.DontRequireReceiver);
        }
    }
}
