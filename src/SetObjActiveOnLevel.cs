/*
 * At start, PlayerData.missionLevel picks one entry from each array: that level's object is
 * activated and that level's listed group is deactivated.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class SetObjActiveOnLevel : MonoBehaviour {

	public GameObject[] setActiveObj;
	public InactiveObjects[] setInactiveObj;

	void Start () {
		// Both arrays need an entry for every mission level reached; null entries are skipped.
		if (setActiveObj[PlayerData.missionLevel] != null)
		{
			setActiveObj[PlayerData.missionLevel].SetActive(true);	
		}

		if(setInactiveObj[PlayerData.missionLevel] != null)
		{
			foreach(GameObject obj in setInactiveObj[PlayerData.missionLevel].objects)
			{
				obj.SetActive(false);
			}	
		}
	}

	[System.Serializable]
	public class InactiveObjects
	{
		public GameObject[] objects;
	}
}
