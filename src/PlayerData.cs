using UnityEngine;
using UnityEngine.SceneManagement;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Saved inside GameData with BinaryFormatter, so renaming or removing fields changes how existing
/// save files deserialize.
/// </summary>
[System.Serializable]
public class PlayerTrailer
{
	public TraktorInstrumentType type;
	public int price;
	public bool bought;
	public bool current;

	private int _capacity;
	private int _maxCapacity;

	/// <summary>
	/// Capacity values default to 0. In Initialize, containers start empty with a maximum of 3000,
	/// and the plow and sprinklers keep 0 for both.
	/// </summary>
	public PlayerTrailer(TraktorInstrumentType type, int price, bool bought, int capacity = 0, int maxcapacity = 0)
	{
		this.type = type;
		this.price = price;
		this.bought = bought;
		this._capacity = capacity;
		this._maxCapacity = maxcapacity;
		current = false;
	}

	public int Capacity
	{
		get
		{
			return this._capacity;
		}
		set
		{
			this._capacity = value;
		}
	}

	public int MaxCapacity
	{
		get
		{
			return this._maxCapacity;
		}
		set
		{
			this._maxCapacity = value;
		}
	}
}

/// <summary>
/// Persistent singleton that holds progress in static fields. Gold is stored in PlayerPrefs and
/// everything else in a binary file under persistentDataPath.
/// </summary>
public class PlayerData : MonoBehaviour
{
	public static PlayerData instance;

	/// <summary>
	/// Starts with a slash because it is appended directly to Application.persistentDataPath.
	/// </summary>
	private string savePath = "/playerDatav0_2.dat";

	public static event System.Action FuelChanged;
	public static int playerLevel;
	public static int missionLevel;
	public static int highestLevel;
	public static int steeringType;
	public static int tutorialCompleted;
	public static int tutorialCompletedTimber;
	public static int tutorialCompletedTow;
	public static int menuSteeringChoose;
	public static System.Action GoldChanged;
	public static System.Action TutorialComplitedEvent;

	public PlayerCar[] playerCars;
	public PlayerTrailer[] playerTrailers;

	public List<FieldInformation> fieldInfos;

	public int[] ownCars;
	public Vector3Serializer[] carPositions;
	public QuaternionSerializer[] carRotations;

	public static int currentCar;

	public bool goToUpgradeMenuFlag;

	public static float MaxFuel;

	private static float fuel;
	public static float Fuel
	{
		get
		{
			return fuel;
		}
		// Raises FuelChanged on every assignment, even when the value is unchanged. Writing the
		// backing field skips the listeners.
		set
		{
			fuel = value;
			if (FuelChanged != null) {
				FuelChanged ();
			}
		}
	}

	public static float MaxDurability;

	private static float durability;
	public static float Durability
	{
		get
		{
			return durability;
		}
		set
		{
			durability = value;
			if (DurabilityChanged != null) {
				DurabilityChanged ();
			}
		}
	}

	public static event System.Action DurabilityChanged;

	private static int gold;

	public static GameRegime GameRegime{ get; set; }

	public static int Gold
	{
		get
		{
			return gold;
		}
		set
		{
			gold = value;

			if (GoldChanged != null)
				GoldChanged ();
			
			Debug.Log ("GOLD: " + value);
		}
	}

	/// <summary>
	/// Price per upgrade level, keyed 1 to 11; for example, level 8 costs 5000. The three tables
	/// hold the same values.
	/// </summary>
	public static Dictionary<int, int> EngineUpgrade = new Dictionary<int, int>()
	{
		{1,1000},
		{2,1500},
		{3,2000},
		{4,2500},
		{5,3000},
		{6,3500},
		{7,4000},
		{8,5000},
		{9,6000},
		{10,7000},
		{11,10000}
	};

	public static Dictionary<int, int> BrakesUpgrade = new Dictionary<int, int>()
	{
		{1,1000},
		{2,1500},
		{3,2000},
		{4,2500},
		{5,3000},
		{6,3500},
		{7,4000},
		{8,5000},
		{9,6000},
		{10,7000},
		{11,10000}
	};

	public static Dictionary<int, int> SteerUpgrade = new Dictionary<int, int>()
	{
		{1,1000},
		{2,1500},
		{3,2000},
		{4,2500},
		{5,3000},
		{6,3500},
		{7,4000},
		{8,5000},
		{9,6000},
		{10,7000},
		{11,10000}
	};

	/// <summary>
	/// The first instance survives scene loads and loads the data. Any later copy destroys itself,
	/// so only the first copy's state counts.
	/// </summary>
	private void Awake()
	{
		if (instance == null)
		{
			DontDestroyOnLoad(gameObject);
			instance = this;
            goToUpgradeMenuFlag = false;

            LoadData();
            
		}
		else if (instance != this)
		{
			Destroy(gameObject);
		}

    }

	public void LoadData()
	{
        Debug.Log("Load data");
		// A missing "GoldCurrent" key is treated as a fresh start: defaults are built and the
		// binary file is not read.
		if (!PlayerPrefs.HasKey("GoldCurrent")) {
			LoadDefault ();
		} else {
			// Stored gold is used in the menu and in Free mode in "game". The Tutorial in "game"
			// gets a fixed 2000. Any other combination keeps the current in-memory gold.
			if ((GameRegime == GameRegime.Free && SceneManager.GetActiveScene ().name == "game") || SceneManager.GetActiveScene ().name == "menu") {
				// Assigns the field, so GoldChanged is not raised during loading.
				gold = PlayerPrefs.GetInt ("GoldCurrent");
			} else if (GameRegime == GameRegime.Tutorial) {
				if (SceneManager.GetActiveScene ().name == "game")
				{
					gold = 2000;
				}
			}

			Debug.Log ("gold: " + gold);
			
			LoadBinaryFile ();
		}
	}

	private void LoadDefault()
	{
		// Starting gold is 400; debug builds get 50400.
		gold = 400;
		if (Debug.isDebugBuild)
			gold += 50000;
		
		playerLevel = 1;
		highestLevel = 1;
		tutorialCompleted = 0;
		menuSteeringChoose = 1;
		Initialize ();
	}

	public void TutorialCompleted()
	{
		if (tutorialCompleted == 0) {
			tutorialCompleted = 1;

			if (TutorialComplitedEvent != null)
				TutorialComplitedEvent ();
		}
	}

	public void TutorialCompletedTimber()
	{
		if (tutorialCompletedTimber == 0) {
			tutorialCompletedTimber = 1;

			if (TutorialComplitedEvent != null)
				TutorialComplitedEvent ();
		}
	}

	public void TutorialCompletedTow()
	{
		if (tutorialCompletedTow == 0) {
			tutorialCompletedTow = 1;

			if (TutorialComplitedEvent != null)
				TutorialComplitedEvent ();
		}
	}

	public void SaveData()
	{
		// Only Free mode writes gold to PlayerPrefs, so the fixed tutorial amount never replaces
		// the stored balance. The binary file is written in every mode.
		if (GameRegime == GameRegime.Free) {
			PlayerPrefs.SetInt ("GoldCurrent", gold);

			PlayerPrefs.Save ();
		}

		SaveToBinaryFile ();
	}

	private void OnApplicationQuit()
	{
		SaveData();
	}

	public void SetSteeringType(int type)
	{
		steeringType = type;
	}

	[ContextMenu("Clear")]
	public void ClearData()
	{
		// Clears PlayerPrefs and the in-memory data. The binary file stays until the next save
		// overwrites it.
		PlayerPrefs.DeleteAll ();
		Initialize ();
	}


	private void SaveToBinaryFile()
	{
		// File.Create replaces any previous save file.
		using (FileStream fs = File.Create (Application.persistentDataPath + savePath))
		{
			BinaryFormatter bf = new BinaryFormatter ();
			Debug.Log ("<b>File saved at: </b>" + Application.persistentDataPath + savePath);

			GameData data = new GameData 
			{
				playerLevel = playerLevel,
				missionLevel = missionLevel,
				highestLevel = highestLevel,
				steeringType = steeringType,
				tutorialCompleted = tutorialCompleted,
				tutorialCompletedLogging = tutorialCompletedTimber,
				tutorialCompletedTow = tutorialCompletedTow,
				menuSteeringChoose = menuSteeringChoose,
				cars = this.playerCars,
				trailers = this.playerTrailers,
				currentCar = 0,
				ownCars = this.ownCars
			};

			// In Free mode with a fields controller, SaveFields runs first to refresh fieldInfos.
			// Otherwise the last known fieldInfos is written as is.
			if (GameManager.instance != null && GameManager.instance.fieldsController != null && GameRegime == GameRegime.Free) {
				GameManager.instance.fieldsController.SaveFields ();
				data.fields = PlayerData.instance.fieldInfos;
			} else if (PlayerData.instance != null && PlayerData.instance.fieldInfos != null) {
				data.fields = PlayerData.instance.fieldInfos;
			}

			// Copies live fuel and durability into the current car record before the cars array is
			// serialized.
			PlayerCar curCar = GetCurrentCar ();
			if (curCar != null) {
				curCar.tankVolume = Fuel;
				curCar.durability = Durability;
			}
			// In the Free "game" scene, fresh arrays are filled from the live car transforms.
			// Elsewhere, positions from the last load are passed through unchanged.
			if (SceneManager.GetActiveScene ().name == "game" && GameRegime == GameRegime.Free) {
				this.carPositions = new Vector3Serializer[playerCars.Length];
				this.carRotations = new QuaternionSerializer[playerCars.Length];
			}

			if (this.carPositions != null && this.carPositions.Length > 0) {
				data.carPositions = new Vector3Serializer[playerCars.Length];
				data.carRotations = new QuaternionSerializer[playerCars.Length];
				for (int i = 0; i < playerCars.Length; i++) {
					if (SceneManager.GetActiveScene ().name == "game" && GameRegime == GameRegime.Free) {
						// Assumes GameManager.instance.cars has at least as many entries as
						// playerCars, in the same order.
						data.carPositions [i] = new Vector3Serializer (GameManager.instance.cars [i].view.transform.position);
						data.carRotations [i] = new QuaternionSerializer (GameManager.instance.cars [i].view.transform.rotation);

						this.carPositions [i] = new Vector3Serializer (GameManager.instance.cars [i].view.transform.position);
						this.carRotations [i] = new QuaternionSerializer (GameManager.instance.cars [i].view.transform.rotation);
					} else {
						data.carPositions [i] = this.carPositions [i];
						data.carRotations [i] = this.carRotations [i];
					}
				}
			}
			
			bf.Serialize (fs, data);
		}
	}

	private void LoadBinaryFile()
	{
		if (File.Exists (Application.persistentDataPath + savePath))
		{
			using (FileStream fs = File.Open (Application.persistentDataPath + savePath, FileMode.Open))
			{
				BinaryFormatter bf = new BinaryFormatter ();

				GameData data = (GameData)bf.Deserialize (fs);

				playerLevel = data.playerLevel;
				missionLevel = data.missionLevel;
				highestLevel = data.highestLevel;
				steeringType = data.steeringType;
				tutorialCompleted = data.tutorialCompleted;
				tutorialCompletedTimber = data.tutorialCompletedLogging;
				tutorialCompletedTow = data.tutorialCompletedTow;
				menuSteeringChoose = data.menuSteeringChoose;

				playerCars = data.cars;
				carPositions = data.carPositions;
				carRotations = data.carRotations;
				currentCar = data.currentCar;
				playerTrailers = data.trailers;
				fieldInfos = data.fields;
				ownCars = data.ownCars;

				// Restores the live fuel and durability values and their maximums from the car
				// marked as current.
				PlayerCar curCar = GetCurrentCar ();
				if (curCar != null) {
					Fuel = curCar.tankVolume;
					Durability = curCar.durability;
					MaxFuel = curCar.MAXTANKVOLUME;
					MaxDurability = curCar.MAXDURABILITY;
				}

				// Transforms are restored only in the Free "game" scene, by index, matching the
				// order used when saving.
				if (SceneManager.GetActiveScene ().name == "game" && GameRegime == GameRegime.Free) {
					if (GameManager.instance != null && data.carPositions != null) {
							for (int i = 0; i < playerCars.Length; i++) {
								GameManager.instance.cars [i].view.transform.position = data.carPositions [i].V3;
								GameManager.instance.cars [i].view.transform.rotation = data.carRotations [i].Q;
							}
					}
				}
			}
		} else {
			// Without a save file, defaults are built and written immediately, so the next load
			// finds a file.
			Initialize ();
			SaveToBinaryFile ();
		}
	}

	/// <summary>
	/// Builds six cars with car 0 (Traktor) as current. Its fuel and durability become both the
	/// live values and the maximums.
	/// </summary>
	private void Initialize()
	{
		playerCars = new PlayerCar[6];
		playerCars [0] = new PlayerCar (CarType.Traktor, 0, true, 100.0f, 100.0f, 0);
		playerCars [1] = new PlayerCar (CarType.Harvester, 0, true, 100.0f, 100.0f, 1000);
		playerCars [2] = new PlayerCar (CarType.Harvester_2, 0, true, 100.0f, 100.0f, 1000);
		playerCars [3] = new PlayerCar (CarType.Traktor_2, 0, true, 100.0f, 100.0f, 0);
		playerCars [4] = new PlayerCar (CarType.Traktor_3, 0, true, 100.0f, 100.0f, 0);
		playerCars [5] = new PlayerCar (CarType.Traktor_4, 0, true, 100.0f, 100.0f, 0);
		playerCars [0].current = true;

		ownCars = new int[11];

		Fuel = playerCars [0].tankVolume;
		MaxFuel = Fuel;

		Durability = playerCars [0].durability;
		MaxDurability = Durability;
		
		// The first five trailers are owned at no cost. The rest cost 3000 to 10000 and start
		// unbought.
		playerTrailers = new PlayerTrailer[] {
			new PlayerTrailer(TraktorInstrumentType.Plow, 0, true, 0, 0),
			new PlayerTrailer(TraktorInstrumentType.Seeder, 0, true, 3000, 3000),
			new PlayerTrailer(TraktorInstrumentType.Sprinkler, 0, true, 0, 0),
			new PlayerTrailer (TraktorInstrumentType.Fertilizer, 0, true, 3000, 3000),
			new PlayerTrailer(TraktorInstrumentType.Bandit750_Container, 0, true, 0, 3000),
			new PlayerTrailer(TraktorInstrumentType.E8041_Container, 5000, false, 0, 3000),
			new PlayerTrailer(TraktorInstrumentType.Euroboss_Container, 10000, false, 0, 3000),
			new PlayerTrailer(TraktorInstrumentType.Rapid_Sprinkler, 3000, false, 0, 0),
			new PlayerTrailer(TraktorInstrumentType.ZGB_Seeder, 3000, false, 0, 0)
		};

		fieldInfos = new List<FieldInformation>();
	}

	public PlayerCar GetCarOfType(CarType type)
	{
		// Returns the first car of that type, or null if there is none.
		return playerCars.FirstOrDefault (car => (car.type == type));
	}

	public PlayerCar GetCurrentCar()
	{
		// Returns null when no car has current set; callers check for that.
		return playerCars.FirstOrDefault (car => car.current);
	}

	[ContextMenu("Make fuel tank empty")]
	public void MakeTankEmpty()
	{
		Fuel = 0;
	}
}
