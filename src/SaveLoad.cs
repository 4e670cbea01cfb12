/*
 * Data types for saved game state. GameData collects the player's progress, cars, trailers, fields
 * and car poses; the two serializer structs hold vectors and rotations as plain floats and rebuild
 * the Unity values through V3 and Q. PlayerCar holds one car's upgrades, fuel, durability and a
 * capacity that is capped by its maximum.
 */
using System.Collections.Generic;
using UnityEngine;

#region MAIN

[System.Serializable]
public class GameData
{
    public int currentCar;
    public int playerLevel;
    public int missionLevel;
    public int highestLevel;
    public int steeringType;
    public int tutorialCompleted;
    public int tutorialCompletedLogging;
    public int tutorialCompletedTow;
    public int menuSteeringChoose;
    public int[] ownCars;
    public int seeds;
    public int maxSeeds;
    public int fertilizer;
    public int maxFertilizer;
    public PlayerCar[] cars;
    public PlayerTrailer[] trailers;
    public List<FieldInformation> fields;
    /// <summary>
    /// Poses are stored through the serializer structs and rebuilt with V3 and Q on load.
    /// </summary>
    public Vector3Serializer[] carPositions;
    public QuaternionSerializer[] carRotations;
    public byte[] fogOfWar;
}

[System.Serializable]
public struct Vector3Serializer
{
    public float x;
    public float y;
    public float z;

    public Vector3Serializer(Vector3 v3)
    {
        x = v3.x;
        y = v3.y;
        z = v3.z;
    }

    /// <summary>
    /// Because this is a struct, Fill changes only the copy it is called on: an array element is
    /// changed in place, but a copy read from a List indexer is not.
    /// </summary>
    public void Fill(Vector3 v3)
    {
        x = v3.x;
        y = v3.y;
        z = v3.z;
    }

    /// <summary>
    /// Builds a new Vector3 on each read; changing the result does not change the stored fields.
    /// </summary>
    public Vector3 V3
    {
        get { return new Vector3(x, y, z); }
    }
}

[System.Serializable]
public struct QuaternionSerializer
{
    public float x;
    public float y;
    public float z;
    public float w;

    public QuaternionSerializer(Quaternion q)
    {
        x = q.x;
        y = q.y;
        z = q.z;
        w = q.w;
    }

    /// <summary>
    /// As with Vector3Serializer.Fill, calling this on a copy leaves the stored value unchanged.
    /// </summary>
    public void Fill(Quaternion q)
    {
        x = q.x;
        y = q.y;
        z = q.z;
        w = q.w;
    }

    public Quaternion Q
    {
        // Rebuilds the quaternion as stored, without normalising it.
        get { return new Quaternion(x, y, z, w); }
    }
}
#endregion MAIN

#region AUTO

[System.Serializable]
public class PlayerCar
{
    public CarType type;
    public int engineUpgrade;
    public int brakeUpgrade;

    public int steerUpgrade;
    public float tankVolume;
    public float MAXTANKVOLUME;
    public float durability;
    public float MAXDURABILITY;
    int _capacity;
    int _maxCapacity; 
    public int price;

    public bool bought;
    public bool current;

    /// <summary>
    /// Both maximums are always set to 100, and starting fuel and durability are taken as given
    /// without checking them against those limits.
    /// </summary>
    public PlayerCar(CarType type, int price, bool bought = false, float tankVolume = 100, float durability = 100, int maxCapacity = 0)
    {
        this.type = type;
        this.price = price;
        this.bought = bought;


        this.tankVolume = tankVolume;
        MAXTANKVOLUME = 100;

        this.durability = durability;
        MAXDURABILITY = 100;

        // A new car always starts with an empty load.
        _capacity = 0;
        _maxCapacity = maxCapacity;

        // Every upgrade level starts at 1.
        engineUpgrade = 1;
        brakeUpgrade = 1;
        steerUpgrade = 1;

        current = false;
    }

    public int Capacity
    {
        get => _capacity;
        // Values above the maximum are ignored, not clamped: with a maximum of 10, setting 12
        // keeps the old value, while 10 is accepted.
        set {
            if (value <= _maxCapacity)
                _capacity = value;
        }
    }

    public int MaxCapacity
    {
        get => _maxCapacity;
        // Lowering the maximum does not reduce a capacity that is already higher.
        set => _maxCapacity = value;
    }
}

#endregion AUTO
