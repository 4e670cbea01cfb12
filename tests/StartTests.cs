/*
 * Checks the state right after GameScene.Start, in the free game and in career mission 4. The free
 * game gives the first field a 3 by 2 grid of raw cells, makes the tractor the player's car with a
 * 100 fuel tank and turns the task giver on. Mission 4 shows its task text, puts the player in the
 * harvester, enables its finish and starts the first field ripe.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : Play
{
    [Fact]
    public void FreeModeBuildsFieldsTakesUpTheCarAndStartsTheTaskGivers()
    {
        GameScene scene = GameScene.Start();

        Assert.Equal(3, scene.fields[0].fieldCells.GetLength(0));
        Assert.Equal(2, scene.fields[0].fieldCells.GetLength(1));
        Assert.All(scene.fields[0].fieldCells.Cast<FieldCell>(), c => Assert.Equal(FieldState.Raw, c.cellInfo.state));
        Assert.Same(scene.cars[0].transform, scene.gameManager.playerTransform);
        Assert.Equal(CarType.Traktor, scene.gameManager.currentPlayerCarInfo.type);
        Assert.Equal(100f, PlayerData.MaxFuel);
        Assert.True(scene.taskGiver.gameObject.activeSelf);
        Assert.False(scene.taskController.arrow.gameObject.activeSelf);
    }

    [Fact]
    public void CareerMissionShowsItsDescriptionTakesItsCarAndArmsItsCounters()
    {
        GameScene scene = GameScene.Start(GameRegime.Career, 4);

        Assert.Contains("Harvest the field and pour the grain into the trailer.", Host.Screen());
        Assert.Same(scene.cars[1].transform, scene.gameManager.playerTransform);
        Assert.True(scene.gameManager.individualHarvesterGUI.gameObject.activeSelf);
        Assert.True(scene.finishMission.enabled);
        Assert.All(scene.fields[0].fieldCells.Cast<FieldCell>(), c => Assert.Equal(FieldState.ReadyToBeHarvested, c.cellInfo.state));
    }
}
