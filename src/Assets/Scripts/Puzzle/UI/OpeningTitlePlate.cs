/*
 * Shows the clear condition of a puzzle on its opening plate, as one highlighted pattern object
 * plus a localized label. Setup first hides every pattern, then SetCondions turns on the one that
 * matches the condition, and finally the label text is looked up by the condition's integer value,
 * so a plate that is set up again never keeps an old pattern visible.
 */
using System;
using UnityEngine;

/*
 * @brief パズル開始時の演出にかかわるパーツ.
 * 
 */
public class OpeningTitlePlate : MonoBehaviour
{
    [Serializable]
    public class PlateObjects
    {
        public UILabel LabelClearConditions;
        public GameObject[] Patterns;
    }

    [SerializeField] PlateObjects m_Object = null;

    public void Setup(PuzzleConfig.ClearCond _clearcond)
    {
        // Hide every pattern first, so that at most one stays active after this call even when
        // Setup runs more than once on the same plate.
        for (int i = 0, imax = m_Object.Patterns.Length; i < imax; ++i)
        {
            m_Object.Patterns[i].SetActive(false);
        }
        SetCondions(_clearcond);
        // The condition's integer value, including a combined value such as Apple | Door, is the
        // index into the "clear_cond" system text.
        m_Object.LabelClearConditions.text = GameDataManager.SystemText.SearchTextString("clear_cond", (int)_clearcond);
    }

    private void SetCondions(PuzzleConfig.ClearCond _cond)
    {
        // Cases match exact values, combined flags included, and the pattern indices do not follow
        // enum order. A combination with no case here, such as Apple | Flower, leaves every
        // pattern hidden.
        switch (_cond)
        {
            case PuzzleConfig.ClearCond.Door:
                m_Object.Patterns[0].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Apple:
                m_Object.Patterns[2].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Number:
                m_Object.Patterns[4].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Flower:
                m_Object.Patterns[6].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Apple | PuzzleConfig.ClearCond.Door:
                m_Object.Patterns[3].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Num:
                m_Object.Patterns[5].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Door | PuzzleConfig.ClearCond.Flower:
                m_Object.Patterns[7].SetActive(true);
                break;
            case PuzzleConfig.ClearCond.Door | PuzzleConfig.ClearCond.Key:
                m_Object.Patterns[1].SetActive(true);
                break;
        }
    }
}
