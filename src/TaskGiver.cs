/*
 * Offers a task at a spot. In free mode with a car matching task.carType, the giver stays active,
 * shows its marker and raises TaskCanBeStarted when the player enters while it is unblocked.
 * ResetTask restores the cached world poses of the task's objects and starts a 300-second block.
 * After the block, the giver unblocks, rerolls a random task if set to and shows its marker again.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

public class TaskGiver : MonoBehaviour
{
    public event System.Action<TaskGiver> TaskCanBeStarted;
    public Task task;
    public GameObject activeMarker;

    [Tooltip("Миссии будут рандомно выбираться из массива этого компонента")]
    public bool chooseRandomly;
    public Task[] randomMissionContainer;
    Vector3[] initialObjectPositions;
    Quaternion[] initialObjectQuaternions;

    public bool BlockMission { get; set; }

    void Start()
    {
        GetRandomMissionIfNeeded();
        BlockMission = false;

        // A giver in another mode or for another car is deactivated. Otherwise it caches the world
        // pose of each object its task activates.
        if (PlayerData.GameRegime != GameRegime.Free || PlayerData.instance.GetCurrentCar().type != task.carType)
            gameObject.SetActive(false);
        else
        {
            initialObjectPositions = new Vector3[task.setObjectsActiveForTask.objects.Length];
            initialObjectQuaternions = new Quaternion[task.setObjectsActiveForTask.objects.Length];

            // The arrays are allocated just above, so only the length check matters, and an empty
            // object list leaves nothing cached.
            if (initialObjectPositions != null && initialObjectPositions.Length != 0)
            {
                for (int i = 0; i < initialObjectPositions.Length; i++)
                {
                    initialObjectPositions[i] = task.setObjectsActiveForTask.objects[i].transform.position;
                    initialObjectQuaternions[i] = task.setObjectsActiveForTask.objects[i].transform.rotation;
                }

            }
        }

        // Also runs on deactivated givers, whose marker then stays hidden with its parent.
        activeMarker.SetActive(true);
    }

    void GetRandomMissionIfNeeded()
    {
        if (chooseRandomly)
        {
            // The integer Range excludes its maximum, so index runs from 0 to Length minus 1.
            int index = Random.Range(0, randomMissionContainer.Length);
            task = randomMissionContainer[index];
        }
    }

    void OnTriggerEnter(Collider col)
    {
        // The marker hides even when nothing is subscribed to TaskCanBeStarted.
        if (col.tag == "Player" && !BlockMission)
        {
            if (TaskCanBeStarted != null)
                TaskCanBeStarted(this);
            activeMarker.SetActive(false);
        }
    }

    public void ResetTask()
    {
        // WaitForSeconds counts scaled time, and the coroutine stops if this object is
        // deactivated, in which case BlockMission stays set.
        StartCoroutine(SetBlockOff());

        // The loop follows the task's object list, so that list must still match the length of the
        // cached arrays.
        if (initialObjectPositions != null && initialObjectPositions.Length != 0)
        {
            for (int i = 0; i < task.setObjectsActiveForTask.objects.Length; i++)
            {
                task.setObjectsActiveForTask.objects[i].transform.position = initialObjectPositions[i];
                task.setObjectsActiveForTask.objects[i].transform.rotation = initialObjectQuaternions[i];
            }

        }

    }

    IEnumerator SetBlockOff()
    {
        yield return new WaitForSeconds (300);
        BlockMission = false;
        GetRandomMissionIfNeeded();
        if (chooseRandomly)
        {
            // A rerolled task gets its own poses cached so the next ResetTask restores the right
            // objects. Without chooseRandomly, the poses cached in Start are kept.
            initialObjectPositions = task.setObjectsActiveForTask.objects.Select(o => o.transform.position).ToArray();
            initialObjectQuaternions = task.setObjectsActiveForTask.objects.Select(o => o.transform.rotation).ToArray();
        }
        activeMarker.SetActive(true);
    }
}
