/*
 * A single ball button. In Start it looks up its Index and BallData from BallsDataManager by
 * Category and BallName and shows the required level. Each frame the button is interactable only
 * when data exists and is unlocked. A click passes Category and Index to SelectBall.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;



public class UiBallSelectionItem : MonoBehaviour
{
    [Header(EditorAttentionHeaders.EditorFilledValues)]
    public BallsDataManager.SelectionEnum Category;
    public string BallName;
    public Transform MarkerPositionTransform;
    public Button Button;

    [Header(EditorAttentionHeaders.OptionallyEditorFilledValues)]
    public TextMeshProUGUI LevelText;

    [Header(EditorAttentionHeaders.ForWatchingPurposes)]
    public int Index = -1;
    public BallData Data;
    public bool HaveData;

    private BallsDataManager Manager;

    public void Start()
    {
        // Unlike UiBallMenu there is no wait here, so BallsDataManager.Instance must already exist
        // when this Start runs.
        Manager = BallsDataManager.Instance;

        Index = Manager.GetBallIndex(Category, BallName);

        var data = Manager.GetData(Category, Index);
        // HaveData keeps Update from reading Data when the lookup returned null.
        HaveData = data != null;
        Data = data;

        if (LevelText != null)
        {
            if (HaveData)
                LevelText.text = Data.RequiredLevel.ToString();
            else
                LevelText.text = "";
        }
    }

    private void Update()
    {
        Button.interactable = (HaveData && Data.Unlocked);
    }

    public void ButtonSelect()
    {
        Manager.SelectBall(Category, Index);
    }
}
