/*
 * Plays career missions end to end in a started GameScene and checks what each mission shows, when
 * it counts as completed, what it pays and what it saves. The Start helper opens a mission by
 * index and subscribes a counter to MissionCompleted. It also caches the first car's collider,
 * which the tests pass to Host.Touch as the moving body when they touch stations, zones and dialog
 * buttons. Start does not reset the counter, so a test that starts a second mission zeroes it
 * first.
 */
using System.IO;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using Xunit;

public class CareerMissionTests : Play
{
    /// <summary>
    /// Raised by the handler Start attaches. It is read after each interaction to see whether that
    /// interaction finished the mission action.
    /// </summary>
    int completed;
    Collider car;

    GameScene Start(int mission)
    {
        GameScene scene = GameScene.Start(GameRegime.Career, mission);
        // Subscribed before any touch, so a completion raised by the very first interaction is
        // still counted.
        scene.taskController.MissionCompleted += () => completed++;
        car = scene.Body(scene.cars[0]);
        return scene;
    }

    [Fact]
    public void RefuelMissionIsCountedFinishedAndPaid()
    {
        GameScene scene = Start(2);
        // Puts the recorded highest level at the mission index, so the win below is expected to
        // raise it from 2 to 3.
        PlayerData.highestLevel = 2;
        // True when the station of that kind has its child named Highlight active. In mission 2
        // only the refuelling station should be lit.
        System.Func<CarEvents, bool> highlighted = s => scene.Station(s).transform.Find("Highlight").gameObject.activeSelf;

        Assert.Contains("Refuel your tractor.", Host.Screen());
        Assert.True(scene.arrow.gameObject.activeSelf);
        Assert.Equal(new Vector3(0f, 0f, 10f), scene.finishMission.transform.position);
        Assert.True(highlighted(CarEvents.Refilling));
        Assert.False(highlighted(CarEvents.Repairing) || highlighted(CarEvents.Shop) || highlighted(CarEvents.Garage));
        Assert.Equal(20f, PlayerData.Fuel);

        // Touching the refuel trigger and then clicking the fuel button is the mission action, so
        // completed moves from 0 to 1.
        Host.Touch(car, scene.Trigger(scene.Station(CarEvents.Refilling)));
        Assert.True(Host.Click(scene.gameManager.fuelButton));
        Assert.Equal(1, completed);

        // The finish zone only wins once the action is done. It raises the highest level, plays
        // the one-shot named win, hides the common GUI and shows the 1000 reward.
        Host.Touch(car, scene.finishMission);
        Assert.Equal(3, PlayerData.highestLevel);
        Assert.Equal("win", AudioManager.instance.soundSource.lastOneShot.name);
        Assert.False(scene.gameManager.commonGUI.activeSelf);
        Assert.Contains("1000", Host.Screen());
        // The 1330 includes the 1000 reward that is shown on screen.
        Assert.Equal(1330, PlayerData.Gold);
        // Lowering durability gives the repair station something to repair. After the win its
        // button label must still read Repair.
        PlayerData.Durability = 20f;
        Host.Touch(car, scene.Trigger(scene.Station(CarEvents.Repairing)));
        Assert.Equal("Repair", scene.gameManager.repairButton.GetComponentInChildren<UnityEngine.UI.Text>(true).text);
#pragma warning disable SYSLIB0011
        // Reads the save file with BinaryFormatter to prove the raised level of 3 was written to
        // disk and not only kept in memory. SYSLIB0011 is suppressed because BinaryFormatter is
        // marked obsolete.
        using (FileStream save = File.OpenRead(Path.Combine(saveFolder, "playerDatav0_2.dat")))
            Assert.Equal(3, ((GameData)new BinaryFormatter().Deserialize(save)).highestLevel);
#pragma warning restore SYSLIB0011
    }

    [Fact]
    public void CountedActionsCompleteAtTheRequiredQuantity()
    {
        GameScene scene = Start(0);
        Assert.True(scene.Hitch(scene.plow));
        foreach (FieldCell cell in scene.fields[1].fieldCells)
        {
            // Checked before each touch: mission 0 must not complete until the plow has touched
            // every cell of fields[1].
            Assert.Equal(0, completed);
            Host.Touch(scene.Trigger(scene.plow), scene.Trigger(cell));
        }
        Assert.Equal(1, completed);

        // The counter is zeroed because Start does not reset it for the second mission.
        completed = 0;
        scene = Start(3);
        // Mission 3 shows no arrow and has its finish zone disabled. Accepting the field purchase
        // is itself the completion.
        Assert.False(scene.arrow.gameObject.activeSelf);
        Assert.False(scene.finishMission.enabled);
        Host.Touch(car, scene.buyFieldPart);
        Assert.True(Host.Click(scene.gui.Find("Dialog/Window/Accept").GetComponent<UnityEngine.UI.Button>()));
        Assert.Equal(1, completed);
        Assert.Equal(0, PlayerData.Gold);
    }

    [Fact]
    public void TimedMissionIsLostWhenTimeRunsOutButNotWhenCompletedInTime()
    {
        GameScene scene = Start(5);
        int lost = 0;
        scene.gameManager.YouLose += () => lost++;
        // 01:00 is a one-minute limit. After 59 s the lose screen is still hidden; after 62 s it
        // shows, YouLose has fired once and time is paused.
        Assert.Contains("01:00", Host.Screen());
        Host.Run(59f);
        Assert.False(scene.taskController.lose_screen.activeSelf);
        Host.Run(3f);
        Assert.True(scene.taskController.lose_screen.activeSelf);
        Assert.Equal(1, lost);
        Assert.Equal(0f, Time.timeScale);

        // In the second run, repairing at the station completes mission 5. Running 65 s, past the
        // limit, then neither loses nor leaves the timer showing.
        scene = Start(5);
        Host.Touch(car, scene.Trigger(scene.Station(CarEvents.Repairing)));
        Assert.True(Host.Click(scene.gameManager.repairButton));
        Host.Run(65f);
        Assert.False(scene.taskController.lose_screen.activeSelf);
        Assert.False(scene.timer.gameObject.activeSelf);
        // Clears the mission level this test left in PlayerData.
        PlayerData.missionLevel = 0;
    }

    [Fact]
    public void CheckpointsLeadTheTargetAndLevelObjectsAreSet()
    {
        GameScene scene = Start(2);
        Checkpoint first = NewZone<Checkpoint>(), last = NewZone<Checkpoint>();
        last.transform.position = new Vector3(-20f, 0f, 0f);
        last.gameObject.SetActive(false);
        // Reflection writes the private newTarget field so that reaching first moves the finish
        // and arrow to last.
        typeof(Checkpoint).GetField("newTarget", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(first, last.transform);

        // Reaching first moves the finish to last's position, shows last, hides first and keeps
        // the arrow on.
        Host.Touch(car, scene.Trigger(first));
        Assert.Equal(new Vector3(-20f, 0f, 0f), scene.finishMission.transform.position);
        Assert.True(last.gameObject.activeSelf);
        Assert.False(first.gameObject.activeSelf);
        Assert.True(scene.arrow.gameObject.activeSelf);
        // last has no newTarget set, so reaching it turns the arrow off.
        Host.Touch(car, scene.Trigger(last));
        Assert.False(scene.arrow.gameObject.activeSelf);

        // Index 2 of both arrays is expected to apply while mission 2 runs. Only the object at
        // that index is activated, the object at index 0 stays off, and a null entry at index 1
        // must not break it.
        GameObject shown = new GameObject("OnLevel2"), other = new GameObject("OnLevel0"), hidden = new GameObject("OffOnLevel2");
        shown.SetActive(false);
        other.SetActive(false);
        SetObjActiveOnLevel level = new GameObject("LevelObjects").AddComponent<SetObjActiveOnLevel>();
        level.setActiveObj = new[] { other, null, shown };
        level.setInactiveObj = new SetObjActiveOnLevel.InactiveObjects[3];
        level.setInactiveObj[2] = new SetObjActiveOnLevel.InactiveObjects { objects = new[] { hidden } };
        // One frame is run before the checks, so the component acts during that frame rather than
        // at the moment it is added.
        Engine.Frame();
        Assert.True(shown.activeSelf);
        Assert.False(other.activeSelf);
        Assert.False(hidden.activeSelf);
    }
}
