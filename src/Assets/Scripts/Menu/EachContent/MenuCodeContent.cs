/*
 * Code window: Setup writes a fixed code string into the self label and clears the input label,
 * and the OK handler closes the window with Close(1).
 */
using UnityEngine;

public class MenuCodeContent : MenuContentBase
{
	[SerializeField]
	private Objects m_Objects;

    void OnClickButtonOK()
    {
        Close(1);
    }

    void OnClickButtonCodeInput()
    {

    }

	public void Setup()
	{
		string self_code = "AAAA-BBBB-CCCC-DDDD";

		string input_code = string.Empty;

		m_Objects.CodeSelf.text = self_code;

		m_Objects.CodeInput.text = input_code;
	}

    [System.Serializable]
	private class Objects
	{
        public UILabel CodeSelf;
	      
        public UILabel CodeInput;
	}
}
