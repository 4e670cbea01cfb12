/*
 * Runs the free-ride task loop. Init works only in free mode: it wires every TaskGiver's
 * TaskCanBeStarted to StartTask and routes TaskCompleted and GameManager's YouLose to StopMission.
 * StartTask takes the giver's task, hides the other givers and turns this object's sphere trigger
 * into the destination zone the arrow points at. StopMission hides the arrow and, one frame later
 * in TurnOffTask, applies the after-task object changes, resets the giver and brings matching
 * givers back. CurrentTask stays set from StartTask until TurnOffTask clears it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(SphereCollider))]
public class FreeRideTaskController : MonoBehaviour
{
    public event System.Action TaskCompleted, TaskStarted;

    TaskGiver[] taskGivers;
    private Transform arrow;

    public TaskGiver CurrentTaskGiver { get; private set; }
    public Task CurrentTask { get; private set; }

    TaskController taskController;

    public void Init()
    {
        if (PlayerData.GameRegime != GameRegime.Free)
            return;

        // Givers are gathered once here, so givers that appear later never reach StartTask.
        taskGivers = FindObjectsOfType<TaskGiver>();
        taskController = FindObjectOfType<TaskController>();
        arrow = taskController.arrow;
        arrow.gameObject.SetActive(false);

        if (taskController == null)
            Debug.LogError("There is no \"TaskController\" in FreeRideTaskController Component");


        if (taskGivers == null || taskGivers.Length == 0)
            Debug.LogError("In free ride there is no one who gives tasks, add some \"TaskGiver\" components");

        foreach (var taskGiver in taskGivers)
            taskGiver.TaskCanBeStarted += StartTask;
        // A completed task and a lost game both end the mission through the same StopMission path.
        TaskCompleted += StopMission;
        GameManager.instance.YouLose += StopMission;
    }

    public void StopMission()
    {
        // Restores normal speed only when time is nearly stopped. For example, 0 becomes 1, but a
        // slowed 0.5 is left as it is.
        if (Time.timeScale < 0.1f)
            Time.timeScale = 1f;
        MIBEVO_Show.Instance.ShowNow();
        // Cleanup is deferred to a coroutine, which yields one frame before it touches the giver
        // and the task.
        StartCoroutine(TurnOffTask());
        taskController.StopUseArrow();
        arrow.gameObject.SetActive(false);
    }

    public void CompleteTask()
    {
        // Relies on Init having subscribed StopMission, because invoking an event that has no
        // subscribers throws.
        TaskCompleted();
    }

    IEnumerator TurnOffTask()
    {
        yield return null;

        if (CurrentTaskGiver != null && CurrentTaskGiver.task != null)
        {
            SetInactiveAfterSubtask(CurrentTask);

            // ResetTask starts the giver's 300-second block, so its BlockMission stays true and
            // the check below keeps its marker hidden until then.
            CurrentTaskGiver.ResetTask();
            var carType = PlayerData.instance.GetCurrentCar().type;

            // Only givers whose task needs the car now in use are reactivated. Markers on givers
            // that stay deactivated remain invisible with their parent.
            foreach (var taskGiver in taskGivers)
            {
                if (taskGiver.task.carType == carType)
                    taskGiver.gameObject.SetActive(true);

                if (taskGiver.BlockMission == false)
                    taskGiver.activeMarker.SetActive(true);
            }


        }
        CurrentTaskGiver = null;
        CurrentTask = null;
        transform.position = Vector3.zero;
    }

    void StartTask(TaskGiver taskGiver)
    {
        // Only one task runs at a time, so a start request while CurrentTask is set is dropped.
        if (CurrentTask != null)
            return;
        taskController.ResetTaskCounters();
        if (TaskStarted != null)
            TaskStarted();
        MIBEVO_Show.Instance.ShowNow();
        CurrentTask = taskGiver.task;


        SetObjects(CurrentTask);
        CurrentTaskGiver = taskGiver;
        // Blocking stops this giver's trigger from raising TaskCanBeStarted again while its task
        // runs.
        CurrentTaskGiver.BlockMission = true;

        if (CurrentTask.radius != 0f)
        {
            taskController.UseArrow();
        }

        // Every marker is hidden and every other giver is deactivated, which leaves only the
        // chosen giver in the scene.
        foreach (var giver in taskGivers)
        {
            giver.activeMarker.SetActive(false);
            if (giver != taskGiver)
                giver.gameObject.SetActive(false);
        }

        // если радиус равен 0, то выключаем стрелку
        if (CurrentTask.radius == 0f)
        {
            // A radius of 0 means there is no destination zone, so the trigger is switched off
            // too.
            GetComponent<SphereCollider>().enabled = false;
            if (arrow != null)
                arrow.gameObject.SetActive(false);
        }
        else
        {
            GetComponent<SphereCollider>().enabled = true;
            arrow.gameObject.SetActive(true);
            // The zone centres on the task's position transform when one is set. Otherwise it
            // stays where it is, which is the origin after an earlier TurnOffTask.
            if (CurrentTask.position != null)
                transform.position = CurrentTask.position.position;
            GetComponent<SphereCollider>().radius = CurrentTask.radius;
            Debug.Log(CurrentTask.radius);
        }

        GameManager.instance.Pause();
        // Pauses the game and shows the description. A literal backslash-n written in the task
        // text becomes a real line break.
        GameManager.instance.textManager.ShowText(CurrentTask.description.Replace(@"\n", "\n"));
        SetTaskTarget();
    }

    void SetTaskTarget()
    {
        // Assigning null removes every handler on ItemIncremented, including handlers other
        // components attached, such as ShopCargo's.
        taskController.ItemIncremented = null;
    }

    IEnumerator CrUpdateArrow()
    {
        while (CurrentTask.radius != 0f)
        {
            arrow.LookAt(transform);

            // стрелка указывает на это место
            eulerAngVector = arrow.eulerAngles;
            // After LookAt, the pitch is forced to 60 degrees, so only the heading follows the
            // zone.
            eulerAngVector.x = 60f;
            arrow.eulerAngles = eulerAngVector;

            yield return null;
        }
    }
    private Vector3 eulerAngVector = new Vector3();
    void OnTriggerEnter(Collider col)
    {
        if (col.tag != "Player")
            return;
        // пришли на место
        arrow.gameObject.SetActive(false);
    }

    void OnTriggerExit (Collider col)
	{
		// Leaving the zone shows the arrow again only while a task is running. That state is read
		// through GameManager's freeRideTaskController.
		if (col.tag != "Player")
			return;

		// ушли с места
		if (GameManager.instance.freeRideTaskController.CurrentTask == null)
			arrow.gameObject.SetActive (false);

		if (GameManager.instance.freeRideTaskController.CurrentTask != null)
			arrow.gameObject.SetActive (true);

		print ("Exit side task trigger");
	}

    void OnDrawGizmos()
    {
        if (CurrentTask == null)
            return;

        // Draws the destination zone in the editor as a half-transparent green sphere of the task
        // radius.
        Gizmos.color = new Color(0f, 1f, 0f, 0.5f);
        Gizmos.DrawSphere(transform.position, CurrentTask.radius);
    }


    void SetInactiveAfterSubtask(Task task)
    {
        if (task == null)
            return;

        // Deactivation runs before activation, so an object listed in both after-task lists ends
        // up active.
        if (task.setObjectsInactiveAfterTask != null)
            foreach (var g in task.setObjectsInactiveAfterTask.objects)
                g.SetActive(false);

        if (task.setObjectsActiveAfterTask != null)
            foreach (var g in task.setObjectsActiveAfterTask.objects)
                g.SetActive(true);
    }

    void SetObjects(Task task)
    {

        // Here activation runs first, so an object listed in both for-task lists ends up inactive.
        if (task.setObjectsActiveForTask != null)
            foreach (var g in task.setObjectsActiveForTask.objects)
                g.SetActive(true);

        if (task.setObjectsInactiveForTask != null)
            foreach (var g in task.setObjectsInactiveForTask.objects)
                g.SetActive(false);
    }

    public void SetNewTarget(Transform target)
    {
        transform.position = target.position;
    }
}
