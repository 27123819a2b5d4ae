/*
 * Connects, hosts and keeps level changes in step over Unity's legacy networking on port 25000. A
 * level change goes out as a buffered LoadLevel RPC, so clients that join later also run it.
 * LoadLevel pauses message handling and group-0 sending under a new level prefix, then loads the
 * scene. Two frames later it resumes and sends OnNetworkLoadedLevel to every GameObject, which
 * connecting to a server also does.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(NetworkView))]
[AddComponentMenu("Network/Global Controller")]
[Serializable]
public class NetworkController : MonoBehaviour
{
    private int lastLevelPrefix = 0;
    private string status = string.Empty;

    // Create a client connection to a server
    public void OnRequestServerConnect(string host)
    {
        Network.useNat = false;
        Network.Connect(host, 25000);
    }

    // Load a level on all networked clients
    public void OnRequestLevelLoad(string level)
    {
        // Buffered calls in groups 0 and 1 are cleared so that clients joining later do not replay
        // stale calls before the new load.
        Network.RemoveRPCsInGroup(0);
        Network.RemoveRPCsInGroup(1);
        // The incremented prefix keeps the new level's network messages apart from the previous
        // level's.
        networkView.RPC("LoadLevel", RPCMode.AllBuffered, level, lastLevelPrefix + 1);
    }

    public void OnRequestServerStart(string gameName)
    {
        // NAT punchthrough is turned on only when the machine has no public address.
        Network.useNat = !Network.HavePublicAddress();
        Network.InitializeServer(32, 25000);
        MasterServer.RegisterHost("NeuroBoyDeathmatch", "DALRINOR", gameName);
    }

    // Load a level
    [RPC]
    public IEnumerator LoadLevel(string level, int levelPrefix)
    {
        PreLoadSetup(levelPrefix);
        Application.LoadLevel(level);
        // Waiting two frames lets the loaded scene's objects exist before queued messages are
        // handled again.
        yield return null;
        yield return null;

        PostLoadSetup();
    }

    private void PreLoadSetup(int levelPrefix)
    {
        lastLevelPrefix = levelPrefix;
        Network.SetSendingEnabled(0, false);
        Network.isMessageQueueRunning = false;
        Network.SetLevelPrefix(levelPrefix);
    }

    private void PostLoadSetup()
    {
        Network.isMessageQueueRunning = true;
        Network.SetSendingEnabled(0, true);
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
            go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }

    public void OnFailedToConnect(NetworkConnectionError error)
    {
        status = "Unable to connect to the server.";
    }

    public void OnApplicationQuit()
    {
        if (Network.isServer)
        {
            Network.Disconnect();
            MasterServer.UnregisterHost();
        }
    }

    public void OnPlayerDisconnected(NetworkPlayer player)
    {
        // Buffered RPCs from the leaving player are removed, so they are not replayed to later
        // joiners.
        Network.RemoveRPCs(player);
        Network.DestroyPlayerObjects(player);
    }

    public void OnConnectedToServer()
    {
        foreach (GameObject go in FindObjectsOfType(typeof(GameObject)))
            go.SendMessage("OnNetworkLoadedLevel", SendMessageOptions.DontRequireReceiver);
    }
}
