/*
 * A component on each tutorial page prefab that holds a text ID and a sub ID set in the inspector
 * and read-only from code. MenuTutorialContent requires this component on a loaded page before it
 * uses that page.
 */
using UnityEngine;

/// <summary>
/// チュートリアルページに配置するクラス
/// </summary>
public class TutorialPageObject : MonoBehaviour {

	/// <summary>
	/// 表示するチュートリアルの文言
	/// </summary>
    [SerializeField]
    private string m_SubTitleTextID = string.Empty;

	public string	SubTitleTextID { get { return m_SubTitleTextID; } }

	/// <summary>
	/// 文言のサブID(アルバイトの種類判定に使用)
	/// </summary>
    [SerializeField]
    private int m_SubTitleTextSubID;

    public int  SubTitleTextSubID { get { return m_SubTitleTextSubID; } }
}
