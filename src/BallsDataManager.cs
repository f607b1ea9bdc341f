/*
 * Holds the default and progress ball lists and the player's current selection among them, unlocks
 * progress balls by level, and keeps the selection in PlayerPrefs. Start unlocks, loads, then
 * validates, so a saved choice pointing to a locked or missing ball falls back to a random pick
 * from all balls. Only the selection fields are saved; unlock flags are recomputed on each start
 * from GameManager.Level. Awake publishes the instance for static access.
 */
using Pelrolor;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BallsDataManager : MonoBehaviour
{
	public enum SelectionEnum { All, Default, Progress }

	public static BallsDataManager Instance { get; private set; }

	[Header(EditorAttentionHeaders.EditorFilledValues)]
	public List<BallData> DefaultBallsData = new List<BallData>();
	public List<BallData> ProgressBallsData = new List<BallData>();

	[Header(EditorAttentionHeaders.ForWatchingPurposes)]
	public SelectionEnum Selection;
	public bool SpecificSelection;
	public int SpecificSelectionIndex = -1;

	public bool Initialized { get; private set; }
	public bool SaveLoaded { get; private set; }

	private const string SaveKey = "BallsData";

	private void Awake()
	{
		Instance = this;
	}

	void Start()
	{
		CheckProgress();
		Load();

		ValidateSelection();

		Initialized = true;
	}

	void Update()
	{
		
	}

	#region Ball choise and get operations

	public void ValidateSelection()
	{
		// A specific pick is invalid under All, out of range under Default or Progress, or locked
		// under Progress; Progress also needs at least one unlocked ball. Any of these resets the
		// selection to All.
		bool valid = true; // selection completely valid

		// Check general scenarios where selection is wrong

		if (Selection == SelectionEnum.All && SpecificSelection)
		{
			valid = false;
		}

		if (Selection == SelectionEnum.Default && SpecificSelection)
		{
			if (SpecificSelectionIndex < 0 || SpecificSelectionIndex >= DefaultBallsData.Count)
			{
				valid = false;
			}
		}

		if (Selection == SelectionEnum.Progress)
		{
			if (!ProgressBallsData.Exists((BallData x) => x.Unlocked))
			{
				valid = false;
			}
			else if (SpecificSelection)
			{
				if (SpecificSelectionIndex < 0 || SpecificSelectionIndex >= ProgressBallsData.Count)
				{
					valid = false;
				}
				else if (!ProgressBallsData[SpecificSelectionIndex].Unlocked)
				{
					valid = false;
				}
			}
		}

		if (!valid)
		{
			// Automatically set to default
			SelectGroup(SelectionEnum.All);
		}
	}

	public void SelectGroup(SelectionEnum group)
	{
		Selection = group;
		SpecificSelection = false; // All the balls are random
		SpecificSelectionIndex = -1; // Set to -1 since all are random
	}

	public void SelectBall(SelectionEnum group, string name)
	{
		// An unknown name gives index -1, which selects All with no specific ball.
		SelectBall(group, GetBallIndex(group, name));
	}

	public void SelectBall(SelectionEnum group, int index)
	{
		Selection = index == -1 ? SelectionEnum.All : group; // If no ball is selected, probably the group is "all" and was by default
		SpecificSelection = !(index == -1);
		SpecificSelectionIndex = index;
	}

	public int GetBallIndex(SelectionEnum group, string name)
	{
		// Default is searched first, then Progress; the returned index does not say which list it
		// came from.
		if (group == SelectionEnum.All)
		{
			int defaultIndex = GetBallIndex(DefaultBallsData, name);
			int progressIndex = -1;

			if (defaultIndex == -1)
			{
				progressIndex = GetBallIndex(ProgressBallsData, name);
			}

			return defaultIndex != -1 ? defaultIndex : progressIndex;
		}

		List<BallData> list = null;

		switch (group)
		{
			case SelectionEnum.Default:
				list = DefaultBallsData;
				break;
			case SelectionEnum.Progress:
				list = ProgressBallsData;
				break;
		}

		return GetBallIndex(list, name);
	}

	public int GetBallIndex(List<BallData> list, string name)
	{
		return list.FindIndex((BallData x) => x.Name == name);
	}

	public BallData GetData(SelectionEnum group, string name)
	{
		if (group == SelectionEnum.All)
		{
			return null;
		}

		return GetData(group, GetBallIndex(group, name));
	}

	public BallData GetData(SelectionEnum group, int index)
	{
		// All and negative indexes give null; an index past the end makes the list indexer throw.
		if (group == SelectionEnum.All || index < 0)
		{
			return null;
		}

		List<BallData> list = null;

		switch (group)
		{
			case SelectionEnum.Default:
				list = DefaultBallsData;
				break;
			case SelectionEnum.Progress:
				list = ProgressBallsData;
				break;
		}

		return list[index];
	}

	public BallData GetDefaultData(string name)
	{
		return DefaultBallsData.Find((BallData x) => x.Name == name);
	}

	public BallData GetProgressData(string name)
	{
		return ProgressBallsData.Find((BallData x) =>x.Name == name);
	}

	public List<BallData> GetProgressBalls()
	{
		return ProgressBallsData.FindAll((BallData x) => x.Unlocked);
	}

	public bool HaveProgressBalls()
	{
		return ProgressBallsData.Exists((BallData x) => x.Unlocked); // More performatic than calling count
	}

	#endregion

	#region Progress & Save

	// Returns what will be unlocked (don't confuse with unlocked that was already unlocked)
	public List<BallData> CheckProgress()
	{
		List<BallData> unlocked = new List<BallData>();

		foreach (BallData data in ProgressBallsData)
		{
			if (!data.Unlocked)
			{
				// The comparison is strict: RequiredLevel 3 unlocks once GameManager.Level reaches
				// 4. Entries already unlocked are skipped, so the result holds only this call's
				// new unlocks.
				data.Unlocked = data.RequiredLevel < GameManager.Level;

				if (data.Unlocked)
				{
					unlocked.Add(data);
				}
			}
		}

		return unlocked;
	}

	public void Save()
	{
		// The selection is serialized with Json.NET, passed through Encryption.Shuffle and written
		// under SaveKey; Load reverses this with Encryption.Unshuffle.
		string save = JsonConvert.SerializeObject(new SaveContent(this));

		save = Encryption.Shuffle(save);
		PlayerPrefs.SetString(SaveKey, save);
		PlayerPrefs.Save();
	}

	public void Load()
	{
		string save = null;

		// A missing key leaves the inspector selection in place; SaveLoaded is set either way.
		if (PlayerPrefs.HasKey(SaveKey))
		{
			save = PlayerPrefs.GetString(SaveKey, null);
		}

		if (save != null)
		{
			JsonConvert.DeserializeObject<SaveContent>(Encryption.Unshuffle(save)).FillTo(this);
		}

		SaveLoaded = true;
	}
	#endregion


	#region Save class

	private class SaveContent : Pelrolor.SaveContent
	{
		public SelectionEnum Selection;
		public bool SpecificSelection;
		public int SpecificSelectionIndex = -1;

		/// <summary>
		/// Parameterless constructor that Json.NET uses to create the object when loading.
		/// </summary>
		public SaveContent()
		{

		}

		public SaveContent(BallsDataManager data) : base(data)
		{

		}

		/// <summary>
		/// SetFrom and FillTo copy the same three fields in opposite directions, casting their
		/// argument to BallsDataManager.
		/// </summary>
		public override void SetFrom(object source)
		{
			BallsDataManager data = (BallsDataManager)source;

			Selection = data.Selection;
			SpecificSelection = data.SpecificSelection;
			SpecificSelectionIndex = data.SpecificSelectionIndex;
		}

		public override void FillTo(object target)
		{
			BallsDataManager data = (BallsDataManager)target;

			data.Selection = Selection;
			data.SpecificSelection = SpecificSelection;
			data.SpecificSelectionIndex = SpecificSelectionIndex;
		}
	}
	#endregion

	#region Game Events

	private void OnApplicationPause(bool pause)
	{
		// Saves when the application is paused and again on quit.
		if (pause)
		{
			Save();
		}
	}

	private void OnApplicationQuit()
	{
		Save();
	}

	#endregion
}

/// <summary>
/// Ball definition filled in the inspector. Unlocked defaults to true, and CheckProgress only
/// unlocks entries set to false, comparing them against RequiredLevel.
/// </summary>
[Serializable]
public class BallData
{
	public GameObject Prefab;
	public string Name = "";
    public long RequiredLevel;
    public bool Unlocked = true;
}
