/*
 * In free-ride mode, records the trailer's and each log's local pose once at Start and puts them
 * back whenever a task starts or completes. Logs are shown at the start of a task and hidden at
 * completion. Only TaskStarted and TaskCompleted are followed, so a mission ended by losing leaves
 * the logs as they were.
 */
using UnityEngine;

public class LoggingTruckSpawnLogs : MonoBehaviour
{
	public Transform trailer;
	public Transform[] loggingTruckLogs;

	Vector3 initialTrailerPosition;
	Quaternion initialTrailerRotation;
	Vector3[] initialLogsPos;
	Quaternion[] initialLogsRot;

	private void Start()
	{
		if ( PlayerData.GameRegime != GameRegime.Free)
			return;

		CacheInitialValues ();

		GameManager.instance.freeRideTaskController.TaskStarted += FreeRideTaskController_TurnOnLogs;
		GameManager.instance.freeRideTaskController.TaskCompleted += FreeRideTaskController_TurnOffLogs;
	}

	void CacheInitialValues()
	{
		initialTrailerPosition = trailer.localPosition;
		initialTrailerRotation = trailer.localRotation;

		// The pose arrays match loggingTruckLogs index by index, and their length is fixed when
		// the poses are cached.
		initialLogsPos = new Vector3[loggingTruckLogs.Length];
		initialLogsRot = new Quaternion[loggingTruckLogs.Length];

		for (int i = 0; i < loggingTruckLogs.Length; i++)
		{
			initialLogsPos [i] = loggingTruckLogs [i].localPosition;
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
			loggingTruckLogs[i].localPosition = initialLogsPos [i];
			loggingTruckLogs [i].localRotation = initialLogsRot [i];
		}
	}
}
