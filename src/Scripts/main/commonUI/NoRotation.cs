/*
 * Keeps the object at a fixed world rotation. Every LateUpdate writes the rotation from the Offset
 * Euler angles, after parents have moved, so a parent's rotation never shows on it.
 */
using UnityEngine;
using System.Collections.Generic;// for Dictionary, List

/// <summary>
/// 回転を固定する
/// </summary>
public class NoRotation : CustomMonoBehaviour {
	#region SerializeField
  [SerializeField]
  private Vector3 m_Offset = Vector3.zero;

  
  private Quaternion m_quat = Quaternion.identity;
  /// <summary>
  /// 補正オフセット
  /// </summary>
  /// <value>The offset.</value>
  public Vector3 Offset{
    get{
      return m_Offset;
    }
    set{
      this.m_Offset = value;
      // The quaternion is rebuilt only here and in Awake, so changing m_Offset in the Inspector at
      // run time has no effect.
      this.m_quat = Quaternion.Euler(value);
    }
  }
	#endregion SerializeField

  protected override void Awake(){
    this.m_quat = Quaternion.Euler(this.m_Offset);
  }

	void LateUpdate(){
    this.CachedTransform.rotation = this.m_quat;
	}
}
