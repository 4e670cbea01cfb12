using UnityEngine;

public class LoggingTruckSpawnLogs : MonoBehaviour
{
	public Transform trailer;
	public Transform[] loggingTruckLogs;

	Vector3 initialTrailerPosition;
	Quaternion initialTrailerRotation;
	Vector3[] initilaLogsPos;
	Quaternion[] initialLogsRot;

	private void Start()
	{
		if ( PlayerData.GameRegime != GameRegime.Free)
			return;

		CashInitialValues ();

		GameManager.instance.freeRideTaskController.TaskStarted += FreeRideTaskController_TurnOnLogs;
		GameManager.instance.freeRideTaskController.TaskCompleted += FreeRideTaskController_TurnOffLogs;
	}

	void CashInitialValues()
	{
		initialTrailerPosition = trailer.localPosition;
		initialTrailerRotation = trailer.localRotation;

		initilaLogsPos = new Vector3[loggingTruckLogs.Length];
		initialLogsRot = new Quaternion[loggingTruckLogs.Length];

		for (int i = 0; i < loggingTruckLogs.Length; i++)
		{
			initilaLogsPos [i] = loggingTruckLogs [i].localPosition;
			initialLogsRot [i] = loggingTruckLogs [i].localRotation;
		}
	}

	void FreeRideTaskController_TurnOffLogs()
	{
		SetInitialTransforms ();

		foreach (Transform log in loggingTruckLogs) 
			log.gameObject.SetActive (false);
	}

	void FreeRideTaskController_TurnOnLogs ()
	{
		SetInitialTransforms ();
		foreach (Transform log in loggingTruckLogs) 
			log.gameObject.SetActive (true);
	}

	void SetInitialTransforms()
	{		
		trailer.localPosition = initialTrailerPosition;
		trailer.localRotation = initialTrailerRotation;

		for (int i = 0; i < loggingTruckLogs.Length; i++)
		{
			loggingTruckLogs[i].localPosition = initilaLogsPos [i];
			loggingTruckLogs [i].localRotation = initialLogsRot [i];
		}
	}
}
