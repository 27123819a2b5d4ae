/*
 * Tracks one achievement. While the object is selected, it measures horizontal distance from where
 * the selection started, and beyond 5 units reports completion to the AchievementController on the
 * Achievements object. Start registers the name and description in the controller's language,
 * which relies on Awake having found the controller first.
 */
using UnityEngine;
using Boo.Lang;

[AddComponentMenu("Achievements/Push Medium")]
[System.Serializable]
public class PushMedium : MonoBehaviour {

	/// <summary>
	/// Keys are language codes; a controller language with no entry here makes the lookup yield
	/// null.
	/// </summary>
	public Hash achievementName = new Hash { {"en", "Push: Level 2"}, {"ko", "움직입니다. 축하해요"} };
	private Hash description = new Hash { {"en", "Pushed or pulled a medium object a distance of 5 metres"}, {"ko", "5m 정도 밀렸거나 당겨졌습니다"} };
	private int score = 25;
	private bool isEnabled = false;
	private AchievementController achievementController;
	private Vector3 initialPosition;

	public void Awake () {
	 	achievementController = (GameObject.Find("Achievements").GetComponent(typeof(AchievementController)) as AchievementController);
	}

	public void Start () {
		achievementController.InitializeAchievement(achievementName[achievementController.language], description[achievementController.language], score, this);
	}
	
	public void Update () {
		if (isEnabled) {
			CheckCompletion();
		}
	}

	public void TriggerComplete () {
		achievementController.CompleteAchievement(achievementName[achievementController.language]);
	}

	public void DestroyScript () {
		Destroy(this);
	}

	public void OnSelected (NetworkPlayer player) {
		// Each new selection restarts the measurement from the current position.
		initialPosition = transform.position;
		isEnabled = true;
	}

	public void OnDeselected (NetworkPlayer player) {
		isEnabled = false;
	}

	public void CheckCompletion () {
		// Y is dropped so lifting doesn't count; e.g. a move from (0,2,0) to (3,0,4) is exactly 5
		// units, which is not over 5, so it does not complete.
		if (Vector3.Distance(new Vector3(transform.position.x, 0, transform.position.z), new Vector3(initialPosition.x, 0, initialPosition.z)) > 5.0) {
			TriggerComplete();
		}
	}

}
