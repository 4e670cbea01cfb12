/*
 * Exercises free-ride tasks and the ways the game is lost or the car put back, with one scene per
 * test built in the constructor. xUnit builds a new instance for each test, so scene, car, the
 * second task giver, the logging trailer and the lost counter are fresh every time. A task is
 * expected to start at a task giver, point the arrow at the free-ride finish, hide the other giver
 * and show the task's objects. Finishing or losing is expected to end the task and restore those
 * objects.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class FreeTaskAndLoseTests : Play
{
    GameScene scene;
    Collider car;
    GameObject otherGiver;
    Transform trailer;
    int lost;

    public FreeTaskAndLoseTests()
    {
        // Cleared before the scene starts, so a mission level left in PlayerData does not carry
        // into these tests.
        PlayerData.missionLevel = 0;
        scene = GameScene.Start();
        scene.gameManager.YouLose += () => lost++;
        car = scene.Body(scene.cars[0]);
        otherGiver = scene.root.Find("TaskGiver2").gameObject;
        trailer = scene.root.Find("LoggingTruck/Trailer");
    }

    [Fact]
    public void TaskGiverStartsTheTaskAndTheFinishZoneCompletesIt()
    {
        // Kept so the test can check that finishing the task returns the trailer to where it
        // stood.
        Vector3 trailerAt = trailer.position;
        Host.Touch(car, scene.Trigger(scene.taskGiver));
        Assert.Equal(0f, Time.timeScale);
        Assert.Contains("Take the logs to the sawmill.", Host.Screen());
        Assert.True(scene.arrow.gameObject.activeSelf);
        Assert.Equal(new Vector3(80f, 0f, 40f), scene.finishFreeRide.transform.position);
        Assert.False(otherGiver.activeSelf);
        Assert.All(trailer.Cast<Transform>(), log => Assert.True(log.gameObject.activeSelf));
        Assert.True(Host.Click(scene.Button("TaskText/TextObject/Ok")));
        Assert.Equal(1f, Time.timeScale);
        Assert.DoesNotContain("Take the logs to the sawmill.", Host.Screen());

        // The trailer is moved next to the finish at (80, 0, 40) before the car arrives, as the
        // delivery the task asks for.
        trailer.position = new Vector3(70f, 0f, 30f);
        Host.Touch(car, scene.finishFreeRide);
        // The arrow goes off after one frame, but the task is only cleared after a further 0.1 s.
        // At that point the logs hide, the trailer returns and the other giver reappears.
        Engine.Frame();
        Assert.False(scene.arrow.gameObject.activeSelf);
        Host.Run(0.1f);
        Assert.Null(scene.freeRideTaskController.CurrentTask);
        Assert.False(scene.arrow.gameObject.activeSelf);
        Assert.DoesNotContain(trailer.Cast<Transform>(), log => log.gameObject.activeSelf);
        Assert.Equal(trailerAt, trailer.position);
        Assert.True(otherGiver.activeSelf);

        // the giver draws its next task at random, one with more objects
        GameObject bale = new GameObject("Bale");
        scene.taskGiver.chooseRandomly = true;
        scene.taskGiver.randomMissionContainer = new[] { new Task { description = "Take the bale too.", position = scene.taskGiver.task.position, radius = 5f, setObjectsActiveForTask = new ObjectSet { objects = new[] { bale, trailer.gameObject } } } };
        // Touching the giver at 299 s starts nothing, while at 301 s it hands out the random task,
        // so the giver waits between those times before its next task.
        Host.Run(299f);
        Host.Touch(car, scene.Trigger(scene.taskGiver));
        Assert.Null(scene.freeRideTaskController.CurrentTask);
        Host.Run(2f);
        Host.Touch(car, scene.Trigger(scene.taskGiver));
        // Assert.Same checks that the controller holds the exact Task object from
        // randomMissionContainer.
        Assert.Same(scene.taskGiver.randomMissionContainer[0], scene.freeRideTaskController.CurrentTask);
        Host.Click(scene.Button("TaskText/TextObject/Ok"));
        bale.transform.position = trailer.position = new Vector3(70f, 0f, 30f);
        Host.Touch(car, scene.finishFreeRide);
        Host.Run(0.1f);
        Assert.Null(scene.freeRideTaskController.CurrentTask);
        // The bale is returned to the origin, where a new GameObject starts, and the trailer to
        // its first position.
        Assert.Equal(Vector3.zero, bale.transform.position);
        Assert.Equal(trailerAt, trailer.position);
    }

    [Fact]
    public void LoseTriggerShowsTheLoseScreenAndEndsTheFreeTask()
    {
        Host.Touch(car, scene.Trigger(scene.taskGiver));
        Host.Touch(car, scene.Trigger(NewZone<LoseTrigger>()));
        // 0.1 s lets the lose screen appear and the task clean-up run. YouLose fires once, and the
        // arrow and other giver are restored as on a finish.
        Host.Run(0.1f);
        Assert.Contains("YOU LOSE", Host.Screen());
        Assert.Equal(1, lost);
        Assert.Null(scene.freeRideTaskController.CurrentTask);
        Assert.False(scene.arrow.gameObject.activeSelf);
        Assert.True(otherGiver.activeSelf);
    }

    [Fact]
    public void GameOverZoneAndAFallenLogLoseOnlyForThePlayerAndTheTerrain()
    {
        Collider gameOver = scene.Trigger(NewZone<GameOver>());
        // The plow touching the zone does not lose; only the car does.
        Host.Touch(scene.Body(scene.plow.gameObject), gameOver);
        Assert.Equal(0, lost);
        Host.Touch(car, gameOver);
        Assert.Equal(1, lost);

        Rope rope = new GameObject("Rope").AddComponent<Rope>();
        // Both rope ends sit on the rope's own transform. The frame that follows lets the new Rope
        // and Log start before the log touches anything.
        rope.startPosition = rope.endPosition = rope.transform;
        GameObject log = new GameObject("Log");
        log.AddComponent<Log>();
        Collider logBody = log.AddComponent<BoxCollider>();
        Engine.Frame();
        // A log hitting the car does not lose. Hitting the Terrain collider loses, shows You lost
        // the logs! and turns the rope's LineRenderer off.
        Host.Touch(logBody, car);
        Assert.Equal(1, lost);
        Host.Touch(logBody, scene.root.Find("Terrain").GetComponent<Collider>());
        Assert.Equal(2, lost);
        Assert.Contains("You lost the logs!", Host.Screen());
        Assert.False(rope.GetComponent<LineRenderer>().enabled);
    }

    [Fact]
    public void ResetTriggerAndRescueCallPutTheCarBackAndTheCallCosts200()
    {
        scene.cars[0].transform.position = new Vector3(5f, 0f, 5f);
        // The ResetCar zone puts the car back at the origin.
        Host.Touch(car, scene.Trigger(NewZone<ResetCar>()));
        Assert.Equal(Vector3.zero, scene.cars[0].transform.position);

        scene.cars[0].transform.position = new Vector3(5f, 0f, 5f);
        Button call = scene.rescuePanel.Find("CallButton").GetComponent<Button>();
        Assert.True(Host.Click(scene.Button("GameGUI/RescueButton")));
        // The rescue call leaves 200 gold, puts the car at the origin and closes the panel.
        Assert.True(Host.Click(call));
        Assert.Equal(200, PlayerData.Gold);
        Assert.Equal(Vector3.zero, scene.cars[0].transform.position);
        Assert.False(scene.rescuePanel.gameObject.activeSelf);
        // With 199 the call is refused and the gold is unchanged. With 201 the same call works
        // again, so 200 is the smallest amount that pays for it.
        PlayerData.Gold = 199;
        Host.Click(scene.Button("GameGUI/RescueButton"));
        Assert.False(Host.Click(call));
        Assert.Equal(199, PlayerData.Gold);
        Assert.True(Host.Click(scene.rescuePanel.Find("CloseButton").GetComponent<Button>()));
        PlayerData.Gold = 201;
        Host.Click(scene.Button("GameGUI/RescueButton"));
        Assert.True(Host.Click(call));
    }
}
