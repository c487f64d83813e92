/*
 * Shows or hides a rotation hint. Its root holds a ready and a not-ready variant, and only one of
 * them is visible while the hint is shown; the root is mirrored horizontally for the opposite
 * direction.
 */
using UnityEngine;

/**
 ステージ回転の予告UI
 */
public class UITurn : MonoBehaviour
{
    [SerializeField]
    private GameObject m_ObjRoot = null;
    [SerializeField]
    private GameObject m_ObjReady = null;       // 回転できる時の表示.
    [SerializeField]
    private GameObject m_ObjNotReady = null;    // まだ回転しない時の表示.

    void Awake()
    {
        Hide();
    }

    /** 表示.
     * @param	_is_ready	回転できるか（できるなら強調して表示する）
     * @param	_is_flip	逆向き（右回転）に表示する
     */
    public void Show(bool _is_ready, bool _is_flip)
    {
        m_ObjRoot.SetActive(true);
        m_ObjReady.SetActive(_is_ready);
        m_ObjNotReady.SetActive(!_is_ready);

        Vector3 scale = m_ObjRoot.transform.localScale;
        // Taking the absolute value first makes the result depend only on the flag: with x = 2,
        // flipping twice still gives -2 instead of toggling back.
        scale.x = Mathf.Abs(scale.x) * (_is_flip ? -1f : 1f);
        m_ObjRoot.transform.localScale = scale;
    }

    public void Hide()
    {
        m_ObjRoot.SetActive(false);
        m_ObjReady.SetActive(false);
        m_ObjNotReady.SetActive(false);
    }
}
