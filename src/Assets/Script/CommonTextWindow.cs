/*
 * Text variant of the common window: passes the body string through an optional converter and
 * writes the result to a label, showing empty text when the result is null.
 */
using System;
using UnityEngine;

//=========================================================================================
//  共通テキストウィンドウ("cmn_tex_win")
//=========================================================================================
public class CommonTextWindow : CommonWindow
{
	#region Serialize
	[SerializeField] private UILabel m_LabelContent = null;
	#endregion

	#region Public
	//  本文の変換
	public Func<string, string> OnPreSetContntText { get; set; }

	//-----------------------------------------------------------------------------------------
	//  本文
	//-----------------------------------------------------------------------------------------
	public override void SetContent( string _text )
	{
		// The converter runs even when the label is missing, and receives null unchanged.
		string text = ( this.OnPreSetContntText != null ) ? this.OnPreSetContntText( _text ) : _text;
		if( this.m_LabelContent != null )
		{
			this.m_LabelContent.text = ( text != null ) ? text : string.Empty;
		}
	}
	#endregion
}
