/*
 * Makes one object copy another Transform's local position, rotation and scale every frame, each
 * part switched by its own flag. Begin adds or reuses the component on a GameObject, and
 * AttachTrans and DettachTrans set the target and enable or disable the component with it, so
 * LateUpdate only copies while a target is attached.
 */
using UnityEngine;
/// <summary>
/// 別のTransformに同期するTransformを作る
/// </summary>
public class SyncTransform : CustomMonoBehaviour
{
    /// <summary>
    /// A null target stops copying; LateUpdate also checks it, so a target destroyed while attached
    /// is simply ignored.
    /// </summary>
    [SerializeField]
    Transform m_TransTarget = null;
    [SerializeField]
    bool m_IsSyncPosition = true;
    [SerializeField]
    bool m_IsSyncRotation = true;
    [SerializeField]
    bool m_IsSyncScale = true;

	public bool IsSyncPosition {
		set { m_IsSyncPosition = value; }
		get { return m_IsSyncPosition; }
	}

	public bool IsSyncRotation {
		set { m_IsSyncRotation = value; }
		get { return m_IsSyncRotation; }
	}

	public bool IsSyncScale {
		set { m_IsSyncScale = value; }
		get { return m_IsSyncScale; }
	}

    public static SyncTransform Begin(
        GameObject _go, 
        Transform _target, 
        bool _is_sync_pos = true, 
        bool _is_sync_rot = true, 
        bool _is_sync_scl = true
    )
    {
        if(_go == null){
            return null;
        }
        SyncTransform sync_trans = _go.AddComponentWithoutDupli<SyncTransform>();
        // Disabled first so that a null _target leaves the component off: AttachTrans returns
        // early and only enables it for a real target.
        sync_trans.enabled = false;

        sync_trans.AttachTrans(_target);
        sync_trans.m_IsSyncPosition = _is_sync_pos;
        sync_trans.m_IsSyncRotation = _is_sync_rot;
        sync_trans.m_IsSyncScale = _is_sync_scl;

        return sync_trans;
    }

    /// <summary>
    /// ターゲットをアタッチする
    /// </summary>
	/// <param name="_trans"></param>
    public void AttachTrans(Transform _trans)
    {
		if (_trans == null) {
			return;
		}
        m_TransTarget = _trans;

        enabled = true;
    }

    /// <summary>
    /// ターゲットをデタッチする
    /// </summary>
    public void DettachTrans()
    {
        m_TransTarget = null;

        enabled = false;
    }

    /// <summary>
    /// LateUpdate runs after every Update, so the target's movement for this frame is already
    /// applied when copied. Local values are copied, so world placement matches only when both
    /// objects have equivalent parent transforms.
    /// </summary>
    void LateUpdate() {
        if(m_TransTarget == null){
            return;
        }
		Transform thisTrans = this.CachedTransform;
		if (m_IsSyncPosition) {
			thisTrans.localPosition = m_TransTarget.localPosition;
		}
		if (m_IsSyncRotation) {
			thisTrans.localRotation = m_TransTarget.localRotation;
		}
		if (m_IsSyncScale) {
			thisTrans.localScale = m_TransTarget.localScale;
		}
    }
}
