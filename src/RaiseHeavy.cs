/*
 * Tracks a raise achievement. From the moment the object is selected, it watches how far the
 * object has risen above that starting height, and above 5 units reports completion to the
 * AchievementController on the Achievements object. Start registers the name and description in
 * the controller's language, using the controller found in Awake.
 */
using UnityEngine;
using Boo.Lang;

[AddComponentMenu("Achievements/Raise Heavy")]
[System.Serializable]
public class RaiseHeavy : MonoBehaviour {

	private Hash achievementName = new Hash { {"en", "Raise: Level 3"}, {"ko", "천국으로 가는 계단"} };
	private Hash description = new Hash { {"en", "Lifted a light object to a height of 5 metres"}, {"ko", "물체를 5m 정도 들어 올렸습니다"} };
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
		initialPosition = transform.position;
		// Reselecting resets the start height, so the rise must happen within one selection.
		isEnabled = true;
	}

	public void OnDeselected (NetworkPlayer player) {
		isEnabled = false;
	}

	public void CheckCompletion () {
		// Only upward gain counts; e.g. a start y of 1.0 and a current y of 6.5 give 5.5, which
		// completes, while sideways or downward moves never do.
		if (transform.position.y - initialPosition.y > 5.0) {
			TriggerComplete();
		}
	}

}
